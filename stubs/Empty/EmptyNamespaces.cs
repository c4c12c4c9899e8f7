// Stand-ins for asset-store and tool namespaces that the game imports but uses nothing from:
// Sirenix.OdinInspector and Sirenix.Utilities (Odin Inspector; ShopItemView, ShopItemHUD,
// StoreConfirmationHUDHandler, SocialMenuHUDManager), FullInspector (DailyController), I2.Loc
// (I2 Localization; WorkersHUDHandler), Mopsicus.InfiniteScroll (UserDB) and CielaSpike (Thread
// Ninja; ScenesManager). A namespace needs one declared type to exist, so each holds one internal
// marker class.
namespace Sirenix.OdinInspector
{
	// Marker: keeps the namespace declared.
	internal static class OdinInspectorNamespace
	{
	}
}

namespace Sirenix.Utilities
{
	// Marker: keeps the namespace declared.
	internal static class UtilitiesNamespace
	{
	}
}

namespace FullInspector
{
	// Marker: keeps the namespace declared.
	internal static class FullInspectorNamespace
	{
	}
}

namespace I2.Loc
{
	// Marker: keeps the namespace declared.
	internal static class LocNamespace
	{
	}
}

namespace Mopsicus.InfiniteScroll
{
	// Marker: keeps the namespace declared.
	internal static class InfiniteScrollNamespace
	{
	}
}

namespace CielaSpike
{
	// Marker: keeps the namespace declared.
	internal static class CielaSpikeNamespace
	{
	}
}
