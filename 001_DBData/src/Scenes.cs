/*
 * Scene identifiers: loading, main and intro.
 */
using UnityEngine;

public enum Scenes
{
    Loading,
    MainScene,
    IntroScene
}
