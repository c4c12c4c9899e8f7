/*
 * Game stages; only stage1 is defined.
 */
using UnityEngine;

public enum Stages {
    stage1    
}
