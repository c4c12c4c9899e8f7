// Stand-in for the GameSparks SDK's GameSparksUnity component: the object that holds the connection.
// Starting it connects GS (to the in-process game-server stand-in) and raises GameSparksAvailable.
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	private void Start()
	{
		GS.Connect();
	}
}
