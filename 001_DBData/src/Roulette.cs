/*
 * Builds and drives a UI prize wheel. CreateSlices turns the setup list into rotated slice objects
 * with evenly divided angle ranges, and InitiateRoulette then parks the wheel on one slice. A spin
 * runs as two coroutines. FirstSpin picks a weighted random slice, raises the wait-for-server
 * event and keeps the wheel turning until RouletteDecelerateCommand sets canDecelerate.
 * Deceleration then eases the wheel onto the chosen slice along a preset curve, and the stop fires
 * an animator trigger named after the slice, then the stop event. Fields such as startAngle,
 * canDecelerate and totalChance carry state between these steps, so the steps must run in that
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class Roulette : MonoBehaviour
{
    /* Roulette varibles to define size and type of slices */
    [Header("ROULETTE SETTINGS")]
    [Space(5)]
    public List<SliceData> rouletteSlicesSetup;
    /// <summary>
    /// Index 0 supplies spin counts and times for both stages, while the deceleration curve comes
    /// from a random entry, so the list must not be empty.
    /// </summary>
    public List<RoulettePreset> rouletteMovementPresets;
    public RouletteRotation rouletteDirection;
    /// <summary>
    /// Multiplies Time.deltaTime as the Lerp factor while spinning, so higher values make the wheel
    /// follow its target angle more tightly.
    /// </summary>
    public float rouletteMaxSpeed;
    [Range(0, 1)]
    public float textDistanceFromCenter;
    [Range(0, 1)]
    public float imageDistanceFromCenter;
    [HideInInspector]
    public bool isSpinning;
    [HideInInspector]
    public bool canDecelerate;
    [HideInInspector]
    public RouletteSlicesSettings rouletteSlicesSettings;
    [HideInInspector]
    public IntRange randomRange;
    [HideInInspector]
    public RouletteSizeSettings rouletteSizeSettings;
    [HideInInspector]
    public RouletteRotation rouletteRotation;
    [HideInInspector]
    public RouletteState rouletteState;
    /// <summary>
    /// Running sum used only inside GenerateRandomByChance; it is reset to zero when a slice is
    /// returned.
    /// </summary>
    [HideInInspector]
    public int totalChance;
    /* -------------------------------------------- */
    public List<SliceComponent> rouletteSlicesList;

    /* Roulette varaibles to manage behaviour & reference objects from the scene */
    [Header("ROULETTE OBJECTS REFERENCES")]
    [Space(5)]
    public Animator rouletteAnimator;
    public RectTransform rouletteBodyRect;
    public RectTransform rouletteSlicesBgAnchor;
    public RectTransform rouletteSlicesImageAnchor;
    public RectTransform rouletteSlicesTextAnchor;
    public GameObject rouletteSlice;
    public string currentSlice;
    public SliceComponent currentSliceComponent;
    public AnimationCurve gotoSliceCurve;
    public RoulettePreset currentRouletteStopPreset;
    public bool canReorder;

    /********** Events happens on these Functions *********/
    public static event Action OnRouletteStop;
    public static event Action OnRouletteStartDeceleration;
    public static event Action OnRouletteMiddleDeceleration;
    public static event Action OnRouletteEndDeceleration;
    public static event Action OnRouletteWaitForServer;
    [HideInInspector]
    public int numberOfSlices = 6;
    /// <summary>
    /// Wheel angle at the moment FirstSpin began. Deceleration measures its travel from the same
    /// value, so it must not change between the two stages.
    /// </summary>
    private float startAngle;

    public int NumberOfSlices
    {
        get { return numberOfSlices; }
        set { numberOfSlices = value; }
    }

    public void InitiateRoulette()
    {
        // Returns early when the object is inactive in the hierarchy, which skips slice creation
        // entirely.
        if (!gameObject.activeInHierarchy)
            return;

        CreateSlices();

        // Starts the wheel at the slice named Gold3, or at the first slice if no slice has that
        // name.
        SliceComponent testSlice = GetSliceByName("Gold3");

        SetToSlice(testSlice);

        gameObject.Deactivate();
        gameObject.Activate();
    }

    public void Spin()
    {
        SpinWithRandomTargetSlice();
    }

    /// <summary>
    /// Records the slice as current straight away, before the one-second MoveToSlice animation
    /// finishes. The callback runs only after the wheel has snapped to the slice's middle angle.
    /// </summary>
    public void GoToSlice(SliceComponent slice, Action action = null)
    {
        currentSliceComponent = slice;
        currentSlice = slice.name;
        var maxAngle = slice.sliceData.sliceAngles.middleOfSliceAngle;
        StartCoroutine(MoveToSlice(maxAngle, action));
    }

    /// <summary>
    /// Same bookkeeping as GoToSlice, but jumps straight to the angle with no animation. The z
    /// rotation is the slice's middle angle, without rouletteDirection applied.
    /// </summary>
    public void SetToSlice(SliceComponent slice)
    {
        currentSliceComponent = slice;
        currentSlice = slice.name;
        var maxAngle = slice.sliceData.sliceAngles.middleOfSliceAngle;
        rouletteBodyRect.eulerAngles = new Vector3(0f, 0f, maxAngle);
    }

    void SpinWithRandomTargetSlice()
    {
        if (isSpinning)
        {
            return;
        }

        // Example: 5 acceleration spins become 1800 degrees; with 2 seconds to full speed,
        // FirstSpin computes a max speed of 900.
        var spins = rouletteMovementPresets[0].accelerationSpins;
        var degreeOfSpins = ConvertSpinsToDegrees(spins);
        var time = rouletteMovementPresets[0].accelerationTimeToFullSpeed;

        StartCoroutine(FirstSpin(time, degreeOfSpins));
    }

    IEnumerator FirstSpin(float time, float maxAngle)
    {
        isSpinning = true;
        Vector3 startAnglesVector = rouletteBodyRect.eulerAngles;

        startAngle = rouletteBodyRect.eulerAngles.z;
        float targetAngle = 0;
        var sliceName = string.Empty;

        // counter starts at maxSpeed and grows each frame, so speed = maxAngle * counter starts
        // large and only increases.
        float maxSpeed = maxAngle / time;
        float counter = maxSpeed;

        maxAngle -= startAngle;

        SliceComponent randomSlice = null;

        /* Pick a slice based on the chance */
        while (randomSlice == null)
        {
            // A null result is retried on the following frame instead of ending the spin.
            randomSlice = GenerateRandomByChance();
            yield return null;
        }

        sliceName = randomSlice.sliceData.sliceName;

        currentSliceComponent = randomSlice;

        // Raised once the target is known. The wheel keeps accelerating until
        // RouletteDecelerateCommand is called.
        OnRouletteWaitForServer();

        float speed = 0;

        // Both conditions are needed: the loop ends only after deceleration is allowed and the
        // computed speed has reached maxSpeed.
        while (!canDecelerate || speed < maxSpeed)
        {
            speed = maxAngle * counter;
            Vector3 nextPos = new Vector3(startAnglesVector.x, startAnglesVector.y, (speed + startAngle) * GetRouletteDirection());
            // Each frame the angle moves a fraction of the way toward nextPos instead of jumping
            // to it, which smooths the motion.
            rouletteBodyRect.eulerAngles = Vector3.Lerp(rouletteBodyRect.eulerAngles, nextPos, Time.deltaTime * rouletteMaxSpeed);
            counter += (Time.deltaTime * 1.8f);
            yield return null;
        }
        targetAngle = randomSlice.sliceData.sliceAngles.middleOfSliceAngle;
        maxAngle -= targetAngle;
        // Hands over to the slowdown stage with the chosen slice's middle angle.
        StartDeceleration(targetAngle, maxSpeed, sliceName);
    }

    public SliceComponent GetSliceByName(string sliceName)
    {
        List<SliceComponent> ListOfSlices = rouletteSlicesList;
        int numberOfSlices = (ListOfSlices.Count);
        for (int i = 0; i < numberOfSlices; i++)
        {
            if(ListOfSlices[i].sliceData.sliceName == sliceName)
            {
                return ListOfSlices[i];
            }
        }
        // Falls back to the first slice when no name matches, so an empty list throws here rather
        // than returning null.
        return ListOfSlices[0];
    }

    private void StartDeceleration(float targetAngle, float maxSpeed, string sliceName)
    {
        var spins = rouletteMovementPresets[0].decelerationSpins;
        var time = rouletteMovementPresets[0].decelerationTimeToComplete;

        var degreeOfSpins = ConvertSpinsToDegrees(spins);

        // Example: 3 deceleration spins and a target of 30 degrees give 1080 + 30 + 180 = 1290
        // degrees of travel. The 180 offset is added for every slice.
        var maxAngle = degreeOfSpins + targetAngle + 180;

        StartCoroutine(Deceleration(time, maxAngle, maxSpeed, sliceName));
        OnRouletteStartDeceleration();
    }

    IEnumerator Deceleration(float time, float maxAngle, float maxSpeed, string sliceName)
    {
        float timer = 0f;
        float normalTimer = 0f;
        Vector3 startAnglesVector = rouletteBodyRect.eulerAngles;
        // The random preset chooses only the deceleration curve; spins and duration came from
        // preset 0 in StartDeceleration.
        int roulettePreset = UnityEngine.Random.Range(0, rouletteMovementPresets.Count);
        currentRouletteStopPreset = rouletteMovementPresets[roulettePreset];

        // Travel is measured from the wheel angle captured when FirstSpin started, not from where
        // acceleration ended.
        maxAngle -= startAngle;
        canDecelerate = false;

        while (timer < time)
        {
            float acceleration = rouletteMovementPresets[roulettePreset].decelerationCurve.Evaluate(timer / time);
            // startAngle - angle equals startAngle + maxAngle * curve value, so a curve rising
            // from 0 to 1 carries the wheel across the full travel.
            float angle = maxAngle * -acceleration;
            float newDelta = 1.0f;

            timer += Time.deltaTime;
            // Checked every frame, so the middle event is raised on each frame from the halfway
            // time onward, not just once.
            if (timer >= (time * 0.5f))
            {
                if (OnRouletteMiddleDeceleration != null)
                {
                    OnRouletteMiddleDeceleration();
                }
            }
            normalTimer += Time.deltaTime;
            Vector3 nextPos = new Vector3(startAnglesVector.x, startAnglesVector.y, (startAngle - angle) * GetRouletteDirection());
            rouletteBodyRect.eulerAngles = Vector3.Lerp(rouletteBodyRect.eulerAngles, nextPos, Time.deltaTime * rouletteMaxSpeed);

             yield return 0;
        }
        // Snaps to the exact end angle, which the Lerp-smoothed loop may not have reached, so the
        // wheel rests on the computed final value.
        rouletteBodyRect.eulerAngles = new Vector3(startAnglesVector.x, startAnglesVector.y, (maxAngle + startAngle) * GetRouletteDirection());
        OnRouletteEndDeceleration();
        RouletteStopAction(sliceName);
    }

    void RouletteStopAction(string sliceName)
    {
        currentSlice = sliceName;
        // The animator trigger has the same name as the slice, so each slice name selects its own
        // stop animation.
        rouletteAnimator.SetTrigger(sliceName);
        OnRouletteStop();
    }

    IEnumerator MoveToSlice(float maxAngle, Action callback)
    {
        Vector3 startAnglesVector = rouletteBodyRect.eulerAngles;
        float startAngle = rouletteBodyRect.eulerAngles.z;
        float time = 0f;
        float acceleration = 0f;
        // Fixed one-second duration for jumps between slices.
        float _elapsedTime = 1.0f;
        while (time <= _elapsedTime)
        {
            time += Time.deltaTime;
            acceleration = gotoSliceCurve.Evaluate(time / _elapsedTime);
            // Curve values above 1 are clamped so the Lerp cannot overshoot the target angle.
            if (acceleration > 1.0f)
            {
                acceleration = 1.0f;
            }
            // startAngle is updated from its own previous value, so each frame closes a further
            // fraction of the remaining gap on top of the curve's progress.
            startAngle = Mathf.Lerp(startAngle, maxAngle, acceleration);
            rouletteBodyRect.eulerAngles = new Vector3(startAnglesVector.x, startAnglesVector.y , startAngle);
            yield return null;
        }
        // The final snap gives the exact target angle, and then the optional callback runs.
        rouletteBodyRect.eulerAngles = new Vector3(startAnglesVector.x, startAnglesVector.y , maxAngle);

        if (callback != null)
            callback();
    }

    SliceComponent GenerateRandomByChance()
    {
        // Example with chances 1, 2 and 3: the total is 6; a roll of 0 picks the first slice, 1 or
        // 2 picks the second, and 3 to 5 picks the third.
        for (int i = 0; i < rouletteSlicesList.Count; i++) {
            totalChance += rouletteSlicesList[i].sliceData.sliceChance;
        }

        int randomValue = UnityEngine.Random.Range(0, totalChance);

        var currentChance = 0;

        for (int i = 0; i < rouletteSlicesList.Count; i++)
        {
            currentChance += rouletteSlicesList[i].sliceData.sliceChance;

            if (randomValue < currentChance)
            {
                totalChance = 0;
                return rouletteSlicesList[i];
            }
        }

        // Reached only when the roll is not below the running sum, as when every chance is zero
        // and Random.Range(0, 0) returns 0.
        return null;
    }

    float ConvertSpinsToDegrees(float spins)
    {
        return (spins * 360);
    }

    int GetRouletteDirection()
    {
        if(rouletteDirection == RouletteRotation.Clockwise)
        {
            // Clockwise returns -1 because a positive z rotation in Unity turns counterclockwise
            // when viewed from the front.
            return 1 * -1;
        }
        else
        {
            return 1;
        }
    }

    public void RouletteDecelerateCommand()
    {
        canDecelerate = true;
    }

    /********** Roulette Setup *********/
    public void CreateSlices()
    {
        numberOfSlices = rouletteSlicesSetup.Count;
        rouletteSlicesList = new List<SliceComponent>();
        // Example with 6 setup entries: each slice gets 60 degrees. Slice 0 spans 300 to 360 with
        // middle 330 and is rotated to 60; slice 1 spans 240 to 300 and is rotated to 120.
        var anglePerSlices = 360f / numberOfSlices;
        var startAngle = 360f;
        var endAngle = anglePerSlices;
        // Looks up a scene object named Roulette and uses half its rect height as the height of
        // each slice.
        GameObject Roulette = GameObject.Find("Roulette");
        float rouletteHeight = Roulette.GetComponent<RectTransform>().rect.height / 2;

        for (int i = 0; i < numberOfSlices; i++)
        {
            var newSlice = UnityEngine.Object.Instantiate(rouletteSlice);
            var sliceComp = newSlice.GetComponent<SliceComponent>();
            sliceComp.transform.SetParent(rouletteBodyRect);
            // SliceData is a class, so each slice shares its setup entry by reference, and the
            // distance and angle values written next also change rouletteSlicesSetup.
            sliceComp.sliceData = rouletteSlicesSetup[i];
            sliceComp.sliceData.imageDistanceFromCenter = imageDistanceFromCenter;
            sliceComp.sliceData.textDistanceFromCenter = textDistanceFromCenter;
            sliceComp.sliceSprite = rouletteSlicesSetup[i].sliceBodyImage;
            sliceComp.SetSliceAngleValues(startAngle - anglePerSlices, startAngle);
            sliceComp.rouletteHeigth = rouletteHeight;
            sliceComp.CreateSlice();

            // The rotation is set before SetupParents reparents the slice's parts. Reparenting
            // keeps world rotation by default, so the parts keep this angle.
            sliceComp.sliceRect.localEulerAngles = Vector3.forward * (endAngle);
            startAngle -= anglePerSlices;
            endAngle += anglePerSlices;
            rouletteSlicesList.Add(sliceComp);
            sliceComp.SetupParents();
        }
    }

    public void ReplaceSlice(string sliceName, SliceData newSlice)
    {
        var slice = GetSliceByName(sliceName);
        // Only the data reference changes; the slice's image and text are not rebuilt here.
        slice.sliceData = newSlice;
    }

    public void ChangeSliceValue(string sliceName, int newValue)
    {
        var slice = GetSliceByName(sliceName);
        slice.ChangeSliceValue(newValue);
    }

    public void ChangeSliceValue(string sliceName, int newValue, int newChance)
    {
        var slice = GetSliceByName(sliceName);
        slice.ChangeSliceValue(newValue);
        slice.sliceData.sliceChance = newChance;
    }

    public void ChangeSliceChance(string sliceName, int newValue)
    {
        var slice = GetSliceByName(sliceName);
        slice.sliceData.sliceChance = newValue;
    }

    public void ChangeAllSliceChances(List<int> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            // Values are matched to slices by creation order but applied through a name lookup, so
            // with duplicate slice names every matching value lands on the first such slice.
            ChangeSliceChance(rouletteSlicesList[i].GetSliceName(), values[i]);
        }
    }

    public void CreateArrayElements()
    {
        // Discards the current setup list and refills it with numberOfSlices default entries, each
        // with chance 1 and a red body colour.
        rouletteSlicesSetup = new List<SliceData>();

        for (int i = 0; i < numberOfSlices; i++)
        {
            rouletteSlicesSetup.Add(new SliceData());
        }
    }
}
