/*
 * Settings and state for the roulette wheel: spin state, slice count mode, slice look, size,
 * rotation direction, how a spin stops, and which wheel variant applies.
 */
using UnityEngine;

public enum RouletteState
{
    WaitingForSpin,
    Spinnig,
    FinishedSpinning
}

public enum RouletteSlicesSettings {
    FixedSliceAmount,
    RandomRangedSliceAmount
}

public enum SliceTypes
{
    SingleColor,
    Image
}

public enum RouletteSizeSettings {
    FixedSize
}

public enum RouletteRotation
{
    Clockwise,
    CounterClockwise
}

public enum RouletteBehavior {
    StopsOnInteraction,
    StopsOnSlice,
    StopsWithDeceleration
}

#region Types
public enum RouletteType {
    Default,
    PostTutorial,
    ShieldPref,
    CashPref,
    FunPlus
}
#endregion
