/*
 * Serializable settings record for one named sound, holding several clip variants and how they
 * play through a mixer group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SoundEffect
{
    public string name;
    public List<AudioClip> audioClip;
    public bool isLoop;
    public float delay;
    public bool hasPitchRandomization;
    public AudioMixerGroup audioMixerGroup;
}
