/*
 * Empty in-game-play controller skeleton: it stores a priority order, a model and child
 * controllers, and its handler matches start and end actions without acting on them.
 */
using System.Collections.Generic;

public class TemplateController : InGamePlayNotifiable
{
	public int controllerPriorityOrder = 0;
	public InGamePlayModel inGamePlayModel;
	public List<InGamePlayNotifiable> inGameplayControllers = new List<InGamePlayNotifiable>();

	public override void MVCStart()
	{
	}

	public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
	{
		switch (action)
		{
		case "start.one":
			break;
		case "start.two":
			break;
		case "end.one":
			break;
		case "end.two":
			break;
		default:
			break;
		}
	}
}
