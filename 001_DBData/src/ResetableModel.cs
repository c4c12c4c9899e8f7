/*
 * Interface with a single method, ResetModel, for models to implement.
 */
using UnityEngine;

public interface ResetableModel
{
    void ResetModel();
}
