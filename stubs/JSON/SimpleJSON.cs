// Stand-in for the asset store's SimpleJSON parser (namespace SimpleJSON). The game only imports
// the namespace (QuestController, TreasuresUtils, StoreConfirmationHUDHandler) and calls nothing
// in it, so the namespace holds just a marker type to exist.
namespace SimpleJSON
{
	// Marker: a namespace needs one declared type to exist.
	internal static class SimpleJSONNamespace
	{
	}
}
