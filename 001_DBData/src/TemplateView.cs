/*
 * MVCElement subclass whose MVCUpdate method has an empty body.
 */
using UnityEngine;

public class TemplateView : MVCElement
{
    public void MVCUpdate()
    {
    }
}
