/*
 * A model with no fields whose ResetModel does nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class TemplateModel : MVCElement, ResetableModel
{
    #region Variables

    #endregion

    public void ResetModel()
    {

    }
}
