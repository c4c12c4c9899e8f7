/*
 * Adds extension helpers for Unity objects used across the game: setting a button's label,
 * resetting transforms, finding descendants by tag or name, running actions later through
 * coroutines, null-tolerant activation, short number formatting, and swapping the skeleton data of
 * Spine animations. The delayed helpers start coroutines on the calling MonoBehaviour, so that
 * object must be active in the hierarchy when they are called, and the callback is tied to its
 * lifetime. The Spine swaps wrap the shared reset step between the event handler's prepare and
 * after calls, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class ExtensionMethods
{
  //simple extension to set button text
  public static void SetButtonText(this Button button, string text)
  {
      // Passing true also searches inactive children, and the button's own object is checked
      // first. A button without a label is left as it is.
      TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>(true);
      if (label != null)
      {
        label.text = text;
      }
  }

  // utilities for resetting game object transforms
  public static void ResetScale(this Transform transf)
  {
      transf.localScale = Vector3.one;
  }

  public static void ResetPosition(this Transform transf)
  {
      transf.localPosition = Vector3.zero;
  }

  public static List<Transform> GetChildrenWithTag(this Transform transf, string tagName)
  {
      // GetComponentsInChildren includes this transform itself and skips inactive descendants, so
      // the root can appear in the result and hidden matches do not.
      Transform[] children = transf.GetComponentsInChildren<Transform>();
      var childrenWithTag = new List<Transform>();
      for (int i = 0; i < children.Length; i++)
      {
          if (children[i].gameObject.tag == tagName)
          {
              childrenWithTag.Add(children[i]);
          }
      }
      return childrenWithTag;
  }

  public static List<Transform> GetChildrenWithName(this Transform transf, string name)
  {
      Transform[] children = transf.GetComponentsInChildren<Transform>();
      var childrenWithName = new List<Transform>();
      for (int i = 0; i < children.Length; i++)
      {
          if (children[i].gameObject.name == name)
          {
              childrenWithName.Add(children[i]);
          }
      }
      return childrenWithName;
  }

  /// <summary>
  /// Unity cannot start a coroutine on an inactive object, so when mono is inactive this warns,
  /// returns null and the action never runs. The object being waited on may differ from mono.
  /// </summary>
  public static Coroutine ExecuteAfterActive(this MonoBehaviour mono, GameObject gameObject, Action method)
  {
    if (mono.gameObject.activeInHierarchy)
    {
      return mono.StartCoroutine(WaitForGameobJectActive(gameObject, method));
    }
    else
    {
      Debug.LogWarning("GameObject deactivated on hierarchy. Could not execute!");
      return null;
    }
  }

  private static IEnumerator WaitForGameobJectActive(GameObject gameObject, Action method)
  {
    // This polls once per frame. A destroyed target compares as false, which ends the wait, and
    // the check after the extra frame then skips the action.
    while (gameObject && !gameObject.activeInHierarchy) { yield return null; }
    yield return null; //better safe than sorry
    if (gameObject)
      method();
  }

  /// <summary>
  /// When mono is inactive this overload drops the action and returns null, whereas the generic
  /// overloads below run the action at once instead.
  /// </summary>
  public static Coroutine ExecuteDelayed(this MonoBehaviour mono, Action method, float delay)
  {
    if (mono.gameObject.activeInHierarchy)
    {
      return mono.StartCoroutine(ExecuteDelayedCoroutine(method, delay));
    }
    else
    {
      Debug.LogWarning("GameObject deactivated on hierarchy. Could not execute!");
      return null;
    }
  }

  private static IEnumerator ExecuteDelayedCoroutine(Action method, float delay)
  {
    // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the action waits until the
    // scale is raised.
    yield return new WaitForSeconds(delay);
    method();
  }

  // Call method with one param
  public static void ExecuteDelayed<T>(this MonoBehaviour mono, Action<T> method, T param1, float delay)
  {
    if (mono.gameObject.activeInHierarchy)
    {
      mono.StartCoroutine(ExecuteDelayedCoroutine<T>(method, param1, delay));
    }
    else
    {
      Debug.LogWarning("GameObject deactivated on hierarchy. DELAY IGNORED!");
      method(param1);
    }
  }

  // Call method with two params
  public static void ExecuteDelayed<T, K>(this MonoBehaviour mono, Action<T, K> method, T param1, K param2, float delay)
  {
    if (mono.gameObject.activeInHierarchy)
    {
      mono.StartCoroutine(ExecuteDelayedCoroutine<T, K>(method, param1, param2, delay));
    }
    else
    {
      Debug.LogWarning("GameObject deactivated on hierarchy. DELAY IGNORED!");
      method(param1, param2);
    }
  }

  // Call method with one param
  private static IEnumerator ExecuteDelayedCoroutine<T>(Action<T> method, T param1, float delay)
  {
    yield return new WaitForSeconds(delay);
    method(param1);
  }

  // Call method with two params
  private static IEnumerator ExecuteDelayedCoroutine<T, K>(Action<T, K> method, T param1, K param2, float delay)
  {
    yield return new WaitForSeconds(delay);
    method(param1, param2);
  }


  public static void Activate(this GameObject go)
  {
    if (go)
      go.SetActive(true);
  }

  public static void Deactivate(this GameObject go)
  {
    if (go)
      go.SetActive(false);
  }

  /// <summary>
  /// The instance overloads of long.ToString take priority over this extension, so it is reached
  /// only when the bool is passed, e.g. n.ToString(false). A comma just before the end of the
  /// number format divides by 1000: 2,400,000 gives 2M, 12,345 gives 12K, and 9,999 stays 9,999.
  /// Negative values always take the last branch. Separators follow the current culture.
  /// </summary>
  public static string ToString(this long value, bool raw = false)
  {
    if (raw)
    {
      return value.ToString();
    }
    else
    {
      if (value >= 1000000)
      {
        return value.ToString("#,##0,,M");
      }
      else if (value >= 10000)
      {
        return value.ToString("#,##0,K");
      }
      else
      {
        return value.ToString("#,##0");
      }
    }
  }

  public static void SwitchDataAssetAndReset(this SkeletonAnimation skeleton, SkeletonDataAsset dataAsset, string initialSkinName) {
    SpineAnimationEventHandler.PrepareToSwitch(skeleton.gameObject);
    HandleSwitchDataAsset(skeleton, dataAsset, initialSkinName);
    SpineAnimationEventHandler.AfterSwitch(skeleton.gameObject);
  }
  public static void SwitchPetDataAssetAndReset(this SkeletonAnimation skeleton, SkeletonDataAsset dataAsset, string initialSkinName, PetType petType) {
    PetSpineEventHandler.PrepareToSwitch(skeleton.gameObject, petType);
    HandleSwitchDataAsset(skeleton, dataAsset, initialSkinName);
    PetSpineEventHandler.AfterSwitch(skeleton.gameObject);
  }

  private static void HandleSwitchDataAsset(SkeletonAnimation skeleton, SkeletonDataAsset dataAsset, string initialSkinName) {
    skeleton.skeletonDataAsset = dataAsset;
    skeleton.initialSkinName = initialSkinName;
    // State is cleared only on a live component. Initialize(true) then rebuilds from the new asset
    // even though the skeleton was already set up.
    if (skeleton.isActiveAndEnabled) { skeleton.ClearState(); }
    skeleton.Initialize(true);
  }

  /// <summary>
  /// This extends PetType, not the skeleton. The swap is handed to AssetsManager.AssignPet, and the
  /// wrapper lets switchCB be null.
  /// </summary>
  public static void SwitchDataAssetAndReset(this PetType petType, SkeletonAnimation skeleton, string initialSkinName, Action switchCB = null) {
    AssetsManager.instance.AssignPet(petType
                                     , skeleton
                                     , initialSkinName
                                     , () => {
                                         if (switchCB != null) {
                                           switchCB();
                                         }
                                     });
  }

  public static void PlayPetSound(this PetType petType, PetSounds petSound) {
    // Pet voice lines are muted until the game reaches TUTORIAL_START, set on leaving the intro
    // scene, or a later status.
    if (MVCApplication.instance.gameStatus >= GameStatus.TUTORIAL_START) {
      SoundManager.instance.PlayLocution(petType, petSound);
    }
  }

  public static void Show(this UpperMessage me) {
    MVCApplication.instance.curScene.hudManager.upperMessageHUDHandler.Show(me);
  }
}
