/*
 * Declares a void delegate taking five generic arguments.
 */
using UnityEngine;

public delegate void Action<T1, T2, T3, T4, T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);
