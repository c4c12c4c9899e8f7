// Stand-in for the asset store's in-game log viewer "Reporter" (global class). The game only
// holds one in MVCApplication.ReporterObject and switches its object off; there is no screen to
// show logs on, the console already has them.
using UnityEngine;

public class Reporter : MonoBehaviour
{
}
