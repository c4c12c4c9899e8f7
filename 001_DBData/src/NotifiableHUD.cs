/*
 * Interface for HUD elements that take an integer value; extending IEventSystemHandler lets
 * ExecuteEvents target it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public interface NotifiableHUD : IEventSystemHandler
{
    void ChangeHUDValue(int value);
}
