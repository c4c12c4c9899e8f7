/*
 * Holds the game's fixed lookup values in one static class: the platform's store address,
 * animation and sound name strings, card and wheel-slice keys, shield limits, time conversions and
 * unlock counts. Values are grouped in nested structs that act only as named scopes, so callers
 * reach them as Constants.Group.Member. Nothing here holds state, and StoreLink is the one
 * computed member, reading the running platform on each access. Card classes such as PowerUpCard
 * compare the card keys as exact strings, so their text and case must match the data they are
 * checked against.
 */
using UnityEngine;

public static class Constants {
    /// <summary>
    /// iPhone player builds get the App Store page, and every other platform, the editor included,
    /// gets the Google Play page. The value is computed on every read rather than stored.
    /// </summary>
    public static string StoreLink {
        get {
            return (Application.platform == RuntimePlatform.IPhonePlayer) ?
                "https://itunes.apple.com/app/king-boom/id1236245454"
                :
                "https://play.google.com/store/apps/details?id=com.syrevex.games.kingboom";
        }
    }

    /// <summary>
    /// The structs are never instantiated and only scope const names. C# copies const values into
    /// the code that uses them at compile time, so a changed value takes effect only where that
    /// code is rebuilt.
    /// </summary>
    public struct Animations {
        /// <summary>
        /// This pairs with SoundEffects.startRoulette, which is the same text plus the _SFX suffix.
        /// </summary>
        public const string startRoulette = "Start_Spinning";

        public struct CannonBall {
            public const string Idle = "cannonBall_idle";
            public const string Load = "cannonBall_load";
            public const string LoadPowerShot = "cannonBall_load_powerShot";
        }

        public struct Deck {
            public const string BuildButtonAppear = "buildButton_appear";
            public const string BuildButtonDisappear = "buildButton_desappear";
            public const string BuildButtonIdle = "buildButton_idle";
            public const string CannonAppear = "cannon_appear";
            public const string CannonLoadPowerShot = "cannon_load_powerShot";
            public const string CannonDisappear = "cannon_desappear";
            public const string CannonIdle = "cannon_idle";
            public const string CannonIdlePowerShot = "cannon_idle_powerShot";
            public const string CannonShoot = "cannon_shoot";
            public const string CannonShootPowerShot = "cannon_shoot_powerShot";
            public const string ScopeAppear = "scope_appear";
            public const string ScopeDisappear = "scope_desappear";
            public const string SpinButtonAppear = "spinButton_appear";
            public const string SpinButtonIdle = "spinButton_idle";
            public const string SpinButtonPush = "spinButton_push";
            public const string SpinButtonIdleToPressed = "spinButton_idle_to_pressed";
            public const string SpinButtonPressedActivated = "spinButton_pressed_activated";
            public const string SpinButtonPressedIdle = "spinButton_pressed_idle";
            public const string SpinButtonPressedToUnpressed = "spinButton_pressed_to_unpressed";
            public const string SpinButtonPressedToAuto = "spinButton_pressed_to_auto";
            public const string SpinButtonAuto = "spinButton_auto";
            public const string SpinButtonAutoActivated = "spinButton_auto_activated";
            public const string SpinButtonPushNoSpins = "spinButton_pushNoSpins";
            public const string Travel = "travel";
            public const string TravelBack = "travelBack";
        }

        /// <summary>
        /// Attack, Steal and MoreSpins share their text with Cards.powerShot, Cards.easySteal and
        /// Cards.spins, but they are separate constants, so editing one list leaves the other
        /// unchanged.
        /// </summary>
        public struct Icons {
            public const string Attack = "attack";
            public const string Shield = "shield";
            public const string Steal = "steal";
            public const string MoreSpins = "spins";
        }

        public struct Pet {
            public const string Idle = "Idle";
            public const string Hungry = "Hungry";
            public const string Laugh = "Laugh";
            public const string Sad = "Sad";
            public const string Panic = "Panic";
            public const string Greet = "Greet";
            public const string Celebrate = "Celebrate";
            public const string Celebrate2 = "Celebrate2";
            public const string StealPre = "Steal_Pre";
            public const string StealPos = "Steal_Pos";
            public const string StealSwing = "Steal_Swing";
            public const string Locked = "Locked";
            public const string Unlock = "Unlock";
            public const string Unselected = "Unselected";
            public const string LevelUp = "Level_Up";
            public const string Jump = "Jump";
        }

        public struct SpinFluid {
            public const string Idle = "idle";
            public const string Movement = "movement";

        }
    }

    public struct AttackAnimations {
        public const float cannonAngleLimit = 7.3f;
        /// <summary>
        /// With these numbers the ratio is 7.3 / 10.65 ≈ 0.685, which is the angle limit expressed
        /// as a fraction of the reference angle; changing either figure changes it.
        /// </summary>
        public const float cannonNormalizedAngle = cannonAngleLimit / 10.65f; // 10.65 is the referece target angle when starting the attack process
        public const float waitTimeToShootCannonBall = 1.76f;
    }

    /// <summary>
    /// Card keys are matched as exact, case-sensitive strings. PowerUpCard.GetResource compares a
    /// card's resource text with powerShot, easySteal and sliceUpgrade, so those three must equal
    /// the text the card JSON carries.
    /// </summary>
    public struct Cards {
        public const string coins = "Cash";
        public const string spins = "spins";
        public const string gems = "Gems";
        public const string powerShot = "attack";
        public const string easySteal = "steal";
        public const string sliceUpgrade = "wheel";
        public const string pet = "pet";
        public const string resourceType = "resource";
        public const string powerUpType = "powerup";
    }

    /// <summary>
    /// These are two shield limits, and the VIP value is one higher than the regular one.
    /// </summary>
    public struct MaxValues {
        public const int Shields = 3;
        public const int ShieldsVIP = 4;

    }

    public struct SliceName {
        public const string goldTier1 = "Gold1";
        public const string goldTier2 = "Gold2";
        public const string goldTier3 = "Gold3";
        public const string goldTier4 = "Gold4";
        public const string goldTier5 = "Gold5";
        public const string goldTier6 = "Gold6";
        public const string MoreSpins = "MoreSpins";
        public const string Attack = "Attack";
        public const string Steal = "Steal";
        public const string Shield = "Shield";
    }

    public struct SoundEffects {
        public const string startRoulette = "Start_Spinning_SFX";
    }

    public struct TimeValues {
        public const double secondsInMinutes = 60;
        /// <summary>
        /// These are built by multiplication: 60 × 60 = 3600 seconds per hour and 3600 × 24 = 86400
        /// per day. Because they are doubles, divisions give fractions, e.g. 5400 / secondsInHour =
        /// 1.5 hours.
        /// </summary>
        public const double secondsInHour = secondsInMinutes * 60;
        public const double secondsInDay = secondsInHour * 24;

    }

    public struct UniversalTimers {
        public const float buildingScalers = 1;
    }

    public struct UnlockIslandRequirement {
        public const int IdleWorkers = 2;
        public const int AutoSpin = 2;
        public const int Multiplier2 = 1;
        public const int Multiplier3 = 4;
        public const int Multiplier5 = 5;
        public const int Missions = 1;
    }

    // Players below this status (still in the tutorial) skip the startup popup queue.
    public const GameStatus GameStatusMinValueToGoThruStartQueue = GameStatus.GAMEPLAY_DEFAULT;


}
