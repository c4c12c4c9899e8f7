/*
 * Holds the string keys that name the game's notifications, as compile-time constants grouped by
 * feature. Game-flow keys sit at the top level, followed by nested structs for wallet, deck,
 * island, roulette, steal, attack, buildings, idle island and treasures, and then a few loose keys
 * at the end. Nothing here runs. The class only gives each key a single shared definition, so
 * senders and listeners can refer to one name instead of retyping the text. Because the keys are
 * const, their values are copied into each use when compiled. The Serializable attribute adds no
 * serialized data, since constants are not instance fields.
 */
using UnityEngine;
using System;

[Serializable]
public class MVCNotifications
{
    /// <summary>
    /// The keys are plain strings, so code that matches them with ordinary string equality treats a
    /// difference in case as a different key: game.Over and game.over would not match.
    /// </summary>
    public const string startAction1 = "start.one";
    public const string startAction2 = "start.two";

    public const string endAction1 = "end.one";
    public const string endAction2 = "end.two";

    /* Misc. */
    public const string resetValues = "reset.Values";

    /* Game Flow */
    public const string gameOver = "game.Over";
    /// <summary>
    /// Pause and unpause are separate keys rather than one toggle, so each direction is its own
    /// notification.
    /// </summary>
    public const string continueGame = "continue.Game";
    public const string unpauseGame = "unpause.Game";
    public const string pauseGame = "pause.Game";

    /// <summary>
    /// The nested structs act only as name scopes. They hold constants and no fields, so a key is
    /// written as MVCNotifications.Wallet.checkFunds, and an instance of the struct would carry
    /// nothing.
    /// </summary>
    public struct Wallet
    {
        /// <summary>
        /// The constant's name and its value use different wording; anything matching on the text
        /// has to use remove.funds.
        /// </summary>
        public const string checkFunds = "remove.funds";
    }

    public struct Deck
    {
        public const string Travel = "deck.travel";
    }

    /// <summary>
    /// Mystery-button keys come as an enable and disable pair, plus two outcome keys: one for a
    /// finished guess and one for a wrong guess.
    /// </summary>
    public struct Island
    {
        public const string islandIsComplete = "island.is.complete";
        public const string enableMysteryButtons = "enable.mystery";
        public const string disableMysteryButtons = "disable.mystery";
        public const string mysteryGuessOver = "mystery.over";
        public const string mysteryGuessWrong = "mystery.wrong";

        public const string proceedToMapOnComplete = "proceed.Map";

        public const string GoToNextIsland = "go.next.island";
        public const string changeWinChestSkin = "change.win.chest.skin";
    }

    /// <summary>
    /// Roulette keys cover three kinds of notice: wheel state and button control, one result key
    /// per reward type, and movement of the wheel HUD.
    /// </summary>
    public struct Roulette
    {
        public const string Spin = "roulette.spin";
        public const string Toggle = "roulette.toggle";
        public const string RouletteStopped = "roulette.Stopped";
        public const string RouletteDecelerating = "roulette.Decelerating"; //will start the Decceleration Stage on the roulette
        public const string RouletteWaitingResponse = "roulette.waiting";
        public const string EnableRouletteButton = "roulette.Enable.Button";
        public const string DisableRouletteButton = "roulette.Disable.Button";
        public const string DisableRoulette = "roulette.Disable";
        public const string EnableRoulette = "roulette.Enable";

        /// <summary>
        /// Six gold result keys, one per tier, follow the pattern GoldN.Result with N from 1 to 6,
        /// unlike the lower-case dotted style of most other keys.
        /// </summary>
        public const string GoldTier1Result = "Gold1.Result";
        public const string GoldTier2Result = "Gold2.Result";
        public const string GoldTier3Result = "Gold3.Result";
        public const string GoldTier4Result = "Gold4.Result";
        public const string GoldTier5Result = "Gold5.Result";
        public const string GoldTier6Result = "Gold6.Result";
        public const string ShieldResult = "Shield.Result";
        public const string MoreSpinsResult = "MoreSpins.Result";
        public const string AttackResult = "Attack.Result";
        public const string StealResult = "Steal.Result";
        public const string SpinsFill = "Spins.Fill";
        public const string OutOfSpins = "Out.Spins";
        public const string MoveRouletteHUDOut = "move.roulette.out"; //Brings the slide hud out of screen
        public const string MoveRouletteHUDIn = "move.roulette.in"; //Moves the slide hud onto the screen view

        /* Server Commands */
        public const string sendSpinsToServer = "send.spins.to.server";

        public const string UpgradeRoulette = "upgrade.Roulette";
    }

    /// <summary>
    /// Steal keys split the flow into start, check, next and end steps, with separate keys for a
    /// real and a dummy cash-king guess.
    /// </summary>
    public struct StealIsland
    {
        public const string StartStealProcess = "start.steal.process";
        public const string BackFromSteal = "back.steal";
        public const string CashKingGuessSelected = "cash.king.guess";
        public const string CashKingDummyGuessSelected = "cash.king.dummy.guess";
        public const string CashKingGuessRight = "cash.king.guess.Right";
        public const string EndStealProcess = "end.steal";
        public const string FindCashKing = "find.cash.king";
        public const string CheckStealProcess = "check.steal.process";
        public const string NextStealProcess = "next.steal.process";
    }

    /// <summary>
    /// Attack keys separate hits on a shield from hits on a building at each stage: the shot, the
    /// cannon ball impact and the outcome.
    /// </summary>
    public struct AttackIsland
    {
        public const string chooseTarget = "choose.target";
        public const string hitShield = "hit.shield";
        public const string damageBuilding = "damage.building";

        public const string startAttackProcess = "start.attack.process";
        public const string changeAttackIsland = "change.attack.island";
        public const string backFirstAttackIsland = "back.first.attack.island";
        public const string CheckAttackProcess = "check.attack.process";
        public const string NextAttackProcess = "next.attack.process";    
        public const string EndAttackProcess = "end.attack.process";

        public const string destroyBulding = "destroy.building";
        public const string CannonAttack = "cannon.attack";
        public const string BackFromAttack = "back.attack";
        public const string ShootToDamage = "shoot.to.damage";
        public const string ShootToDamageShield = "shoot.to.damage.shield";

        public const string CannonBallHitBuilding = "cannon.ball.hit.builing";
        public const string CannonBallHitShield = "cannon.ball.hit.shield";

        public const string removeIslandBuildings = "remove.island.buildings.attack";

        public const string takeDamage = "take.damage";
        public const string defendDamage = "defend.damage";
    }

    public struct Buildings
    {
        public const string tryToUpgradeBuilding = "try.to.upgrade.building";
        public const string upgradeBuilding = "upgrade.building";
        public const string spawnStar = "spawn.star";
        public const string buildingMaxLevelReached = "building.max.level.reached";
    }

    /// <summary>
    /// The server value keys come as get, set and update, with a separate key announcing that an
    /// update from the server is ready.
    /// </summary>
    public struct IslandIdle
    {
        public const string trytoBuyWorker = "try.to.buy.worker";
        public const string getValueServer = "get.value.server.island.idle";
        public const string setValueServer = "set.value.server.island.idle";
        public const string updateValueFromServer = "update.value.from.server.island.idle";
        public const string updateValueFromServerIsReady = "update.value.from.server.island.idle.is.ready";
        public const string cannotBuyWorker = "cannot.buy.worker";
        public const string workerBought = "worker.bought";
        public const string collectPiggyBank = "collect.piggy.bank";
        public const string createIdleNotification = "create.idle.notification";
    }

    /// <summary>
    /// Chest keys come in variants by where the chest was won or deferred, for example win.chest
    /// against win.chest.from.treasure.screen, so the key itself tells which screen the chest came
    /// from.
    /// </summary>
    public struct Treasures
    {
        public const string collectKey = "collect.key";
        public const string winChest = "win.chest";
        public const string winChestFromTreasureScreen = "win.chest.from.treasure.screen";
        public const string winIslandChest = "win.island.chest";
        public const string getChestContent = "get.chest.content";
        public const string openChest = "open.chest";
        public const string openChestLater = "open.chest.later";
        public const string openChestLaterTreasureScreen = "open.chest.later.treasure.screen";
        public const string winCard = "win.card";
        public const string endCardFlow = "end.card.flow";
        public const string keyCrafted = "key.crafted";
        public const string startKeyCounter = "start.key.counter";
        public const string checkForIslandCompleteAfterChest = "check.island.complete";
    }

    /// <summary>
    /// Keys for the rewarded-video flow and for returning to the roulette HUD sit at the top level,
    /// outside any group.
    /// </summary>
    public const string goToRouletteHUD = "go.to.roulette.hud";
    public const string TryToWatchRewardedVideo = "try.to.watch.rewarded.video";
    public const string RewardVideoAvailable = "reward.video.available";
    public const string HideRewardedVideo = "hide.rewarded.video";
    public const string VideoHidden = "video.hidden";
    public const string claimRewardVideoResource = "claim.reward.video.resource";
    public const string EarnedStar = "earned.Star";
}
