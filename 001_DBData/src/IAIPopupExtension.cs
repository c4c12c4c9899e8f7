/*
 * Fills an IAIPopup from JSON, reading the shared popup fields via FromJsonObj and then OfferID
 * only when that field exists.
 */
using UnityEngine;

public static class IAIPopupExtension {
  public static IAIPopup FromJson(this IAIPopup me, string json) {
    me.FromJsonObj<IAIPopup>(me, json);

    JSONObject jObj = JSONObject.Create(json);

    if (JMng._JMng.HasField("OfferID", jObj)) {
      me.OfferID = JMng._JMng.GetStringField("OfferID", jObj);
    }

    return me;
  }
}
