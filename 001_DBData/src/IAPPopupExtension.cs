/*
 * Fills an IAPPopup from JSON, reading the shared popup fields via FromJsonObj and then OfferID
 * only when present.
 */
using UnityEngine;

public static class IAPPopupExtension {
  public static IAPPopup FromJson(this IAPPopup me, string json) {
    me.FromJsonObj<IAPPopup>(me, json);

    JSONObject jObj = JSONObject.Create(json);

    if (JMng._JMng.HasField("OfferID", jObj)) {
      me.OfferID = JMng._JMng.GetStringField("OfferID", jObj);
    }

    return me;
  }
}
