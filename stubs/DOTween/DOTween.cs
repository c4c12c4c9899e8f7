// Stand-in for DOTween (namespace DG.Tweening). The game only imports the namespace
// (VipPassHUDItem, SubscriptionItemView, ScenesManager) and builds no tween with it, so the
// namespace holds just a marker type to exist.
namespace DG.Tweening
{
	// Marker: a namespace needs one declared type to exist.
	internal static class DOTweenNamespace
	{
	}
}
