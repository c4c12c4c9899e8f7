/*
 * Fills an InfoPopup using only the shared popup JSON fields.
 */
using UnityEngine;

public static class InfoPopupExtension {
  public static InfoPopup FromJson(this InfoPopup me, string json) {
    me.FromJsonObj<InfoPopup>(me, json);

    return me;
  }
}
