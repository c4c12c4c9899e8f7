/*
 * Asset holding two lists of SoundEffect entries: one for sound effects and one for music.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "SFXData", menuName = "SFX Data", order = 6)]
public class SFXData : ScriptableObject
{
    [SerializeField]
    public List<SoundEffect> sfxList;
    public List<SoundEffect> musicList;
}
