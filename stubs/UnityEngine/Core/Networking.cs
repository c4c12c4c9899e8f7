// Stand-in for Unity's UnityEngine.Networking namespace: the game imports it (JSONManager, ShopController,
// StoreConfirmationHUDHandler) but calls nothing in it (its web requests use WWW). A namespace needs one declared
// type to exist, so it holds one internal marker class.
namespace UnityEngine.Networking
{
	// Marker: keeps the namespace declared.
	internal static class NetworkingNamespace
	{
	}
}
