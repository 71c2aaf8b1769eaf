/*
 * Throws up to six physics dice, lets the player jostle them by tapping or shaking the device,
 * waits for them to settle, and reads each die's top face from its orientation. lateLoad must run
 * before any throw, since it builds the dice, shadows and cooldown arrays that every other method
 * indexes. throwDice and RollFromDict color the dice, launch them through doThrowDice, then start
 * checkDiceTiming, which tightens physics and force-sleeps dice, and checkDiceValues, which
 * reports the values to rollAction once everything rests. Notifications posted to
 * BBNotificationServer start, stop and speed up the dice wall. RollAndCompareOutcomes routes a
 * finished roll into CompareOutcomes, and separate coroutines spawn pooled coins and other objects
 * for console commands.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tin;

using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using String = System.String;

using Mercury;


public class BBDiceThrower : MonoBehaviour {

	/// <summary>
	/// Set true at the start of each checkDiceTiming run and cleared once ticks pass 30 with any
	/// die asleep; while false, jostleDie returns without touching the die.
	/// </summary>
	bool canJostle = true;
	
	/// <summary>
	/// Inspector toggle: Update throws four dice on the next frame and clears it, so it fires once
	/// per tick of the box.
	/// </summary>
	public bool testThrowDice = false;
	
	/// <summary>
	/// Receives a SendMessage from CompareOutcomes when an outcome names a delegate that
	/// MercuryMouseActions.doChunk does not handle.
	/// </summary>
	public GameObject rollDelegate;
	/// <summary>
	/// Called by reportDiceValues with an ArrayList of boxed ints, one per thrown die.
	/// </summary>
	public System.Action<ArrayList> rollAction;
	private System.Action<ArrayList> internal_rollAction;

	public Camera diceCamera;
    public GameObject retainerWall;
    private GameObject[] dice;
	private GameObject[] coins;
	private GameObject[] diceShadows;

	public GameObject dicePrefab;
	public GameObject coinPrefab;
	public GameObject shadowPrefab;
	/// <summary>
	/// Base launch force; doThrowDice adds jitter and multiplies by 5, while coins use it unscaled.
	/// </summary>
	public Vector3 throwVector = Vector3.down * 1;
	/// <summary>
	/// Per-axis half-width of the random jitter added to throwVector; a zero component gives no
	/// jitter on that axis. Coins and conjured objects also scale it into their torque ranges.
	/// </summary>
	public Vector3 randomVector = Vector3.zero;
	/// <summary>
	/// Added to each die's ground-projected position to place its shadow.
	/// </summary>
	public Vector3 shadowOffsetVector = new Vector3(1.4f,0,0.9f);
	public float throwTorque = 400f;

	/// <summary>
	/// Physics.bounceThreshold is global; checkDiceTiming sets this value at the start of each
	/// throw and switches to finalBounceThreshold after 25 ticks, about 2.5 s, so slow contacts
	/// stop bouncing and the dice settle.
	/// </summary>
	public float startingBounceThreshold = 2f;
	public float finalBounceThreshold = 20f;
	/// <summary>
	/// jostleDie builds its upward force as power * jostleForce + jostleBounce and its torque from
	/// jostleTorque.
	/// </summary>
	public float jostleBounce = 10f;
	public float jostleForce = 20f;
	public float jostleTorque = 30f;
	public Texture2D[] diceTextures;

	private Hashtable hashTextures;

	public bool textureFromConfig = true;
    public Tin.Dictionaries.ColorSet RollColors;

	/// <summary>
	/// Taken from the first shadow in lateLoad and used as the full-size scale that Update shrinks
	/// with height.
	/// </summary>
	Vector3 shadowStartingScale;

	/// <summary>
	/// Captured in lateLoad before anything moves the camera; slideCamera keeps its x.
	/// </summary>
	Vector3 diceCameraResetPosition;
	/// <summary>
	/// Number of dice in the current throw; Update, reportDiceValues and the force-sleep loop walk
	/// only indices below it.
	/// </summary>
	int diceCount = 0;
	public bool isThrowing = false;
	bool isJostle = false;
	public bool continueDiceTesting;

	public GameObject touchCollector;

	/// <summary>
	/// Per-die cooldown in frames, decremented every Update while throwing; a jostle sets it to 25,
	/// and another jostle is allowed only once it drops below 1.
	/// </summary>
	int [] jostleCountdown;
	/// <summary>
	/// Remaining 0.1 s ticks before checkDiceTiming force-sleeps the dice; each jostle resets it to
	/// 15, and checkDiceValues will not report while it is above 0.
	/// </summary>
	int countDownTicks = 0;

	/// <summary>
	/// Size of every dice array, so a throw must ask for at most this many dice.
	/// </summary>
	private int maxDice = 6;

	/// <summary>
	/// The first BBDiceThrower to wake becomes the instance; any later one disables itself. Console
	/// commands reach the thrower through this field.
	/// </summary>
	public static BBDiceThrower instance;
	void Awake(){
		if(instance == null){
			instance = this;
		}else{
			this.enabled = false;
		}
	}
	// Use this for initialization
	public void Start () {
        // Array building waits for lateLoad through the notification server's late-load
        // registration; the HideAll UI event is wired to reset.
        BBNotificationServer.instance.registerForLateLoad(this.gameObject);
		Tin.Events.EventDispatcher.AddEvent(Tin.Events.EventFlag.UI.HideAll, reset);
	}

	public void lateLoad(){
        dice = new GameObject[maxDice];
        diceShadows = new GameObject[maxDice];
        jostleCountdown = new int[maxDice];
        diceCameraResetPosition = diceCamera.transform.localPosition;
		for(int i=0;i<maxDice;i++){
			dice[i] = Instantiate(dicePrefab);
			dice[i].name = "die" + i;
			// Dice start at the camera position; reset at the end of lateLoad moves and hides
			// them.
			dice[i].transform.position = diceCamera.transform.position;

			diceShadows[i] = Instantiate(shadowPrefab);
			jostleCountdown[i] = 0;
		}

		// All shadows come from one prefab, so the first one's scale serves for every shadow.
		shadowStartingScale = diceShadows[0].transform.localScale;
		reset();
	}

	public void runDiceTest () {
		//does bounce test for all die colors, then resets
		reset();
		// reset runs first so each test pass starts from hidden dice; clearing continueDiceTesting
		// ends the loop here.
		if(continueDiceTesting == false){return;}
		
		for(int i=0;i<maxDice;i++){
			setDiceColor(Color.grey,i);
		}

		// Routes the result back into this object: TestDidFinishWithValues recolors the dice and,
		// through Invoke, starts the next pass or resets after 2 s.
		rollDelegate = this.gameObject;
		rollAction = TestDidFinishWithValues;
		throwDice(2);
	}

	public void TestDidFinishWithValues(ArrayList values){
		for(int i=0;i<maxDice;i++){
			Color tColor = Color.magenta;
			// Multiplying a Color scales alpha too: magenta (1,0,1,1) becomes (0.5,0,0.5,0.5), so
			// alpha is put back to 1.
			tColor *= 0.5f;
			tColor.a = 1;
			setDiceColor(tColor,i);
		}
		if(continueDiceTesting == true){
			Invoke("runDiceTest",2);
		}else{
			Invoke("reset",2);
		}
	}

	IEnumerator checkDiceTiming () {
		// Each tick is 0.1 s, so ticks 25 is about 2.5 s and countDownTicks 15 is about 1.5 s
		// after the throw or the last jostle.
		ticks = 0;
		countDownTicks = 15;

		canJostle = true;
		Physics.bounceThreshold = startingBounceThreshold;
		while(isThrowing){
			yield return new WaitForSeconds(0.1f);
			ticks++;
			countDownTicks--;

			if(ticks == 25){
				Physics.bounceThreshold = finalBounceThreshold;
			}

			// Once the countdown is below zero, every tick sleeps all active dice again until
			// isThrowing goes false.
			if(countDownTicks < 0){
				//brute force stop all dice at a certain time
				for(int i=0;i<diceCount;i++){
					dice[i].GetComponent<Rigidbody>().Sleep();	
				}
			}

			// After about 3 s with any die asleep, jostling stops and the speed-up notification is
			// posted on every tick while this holds; someDiceAreSleeping walks the whole dice
			// array, not only diceCount.
			if(ticks > 30 && someDiceAreSleeping()){
				canJostle = false;
				BBNotificationServer.instance.postNotification("BBDiceWallSpeedUp");
			}
		}
	}

	private int ticks;
	
	// Update is called once per frame
	public void Update () {

		if(testThrowDice){
			testThrowDice = false;
			throwDice(4);
        }

		// Per-die jostle and shadow work runs only during a throw.
		if(isThrowing == false){return;}
        
        for (int i=0;i<diceCount;i++) {
            jostleCountdown[i]--;
            Vector3 diePosition = dice[i].transform.position;
			// A die above y 6 hides its shadow and skips the jostle checks.
			if(diePosition.y > 6){
				diceShadows[i].SetActive(false);
			}else{
				// A mouse-down or tap jostles every die that is low enough and off cooldown, each
				// at power 2.3.
				if(Input.GetMouseButtonDown(0) && jostleCountdown[i] < 1){
					jostleDie(dice[i],2.3f);
					jostleCountdown[i] = 25;
				}
				
				// Shake jostle only for dice below y 1.7 when the squared acceleration exceeds
				// 1.4; power is clamped to 1.4–3, so a squared magnitude of 5 gives 3.
				if(diePosition.y < 1.7f && Input.acceleration.sqrMagnitude > 1.4f && jostleCountdown[i] < 1){
					float jostlePower = Mathf.Clamp(Input.acceleration.sqrMagnitude,1.4f,3f);
					jostleDie(dice[i],jostlePower);
					jostleCountdown[i] = 25;
				}else if(isJostle == true){
					isJostle = false;
					
                    BBNotificationServer.instance.postNotification("BBDiceWallStartMoving");
				}
				

				diceShadows[i].SetActive(true);
				// Shadow shrinks with height: y 2 gives 0.5, any y from 0 to 1 is capped to 1, and
				// y 0 gives infinity, which the cap also turns into 1.
				float shadowScale = 1f/diePosition.y;
				if(Mathf.Abs(shadowScale) > 1){
					shadowScale = 1;
				}
				// Flattens the position onto the ground plane before the offset is added.
				diePosition.y = 0;
                diceShadows[i].transform.position = diePosition + shadowOffsetVector;

                Vector3 shadowScaleVector = shadowStartingScale;
                shadowScaleVector.x *= shadowScale;
                shadowScaleVector.z *= shadowScale;
                diceShadows[i].transform.localScale = shadowScaleVector;
			}
        }
	}

	public void jostleDie(GameObject die, float power){
		if(canJostle == false){return;}
		// Only the first jostle of a run stops the wall; Update posts the restart once isJostle is
		// cleared.
		if(isJostle == false){
			
            BBNotificationServer.instance.postNotification("BBDiceWallStopMoving");
		}
		isJostle = true;
		// Pushes back the force-sleep and the reporting wait by another 1.5 s.
		countDownTicks = 15;
		Vector3 jostleVector = Vector3.up * power;
		Vector3 jostleBounceV = Vector3.up * jostleBounce;
		// Upward force is power * jostleForce + jostleBounce: power 2.3 with the defaults gives
		// 2.3*20+10 = 56.
		die.GetComponent<Rigidbody>().AddForce(jostleVector*jostleForce + jostleBounceV);
        // The torque impulse is divided by the frame time, so the same jostle spins the die harder
        // at higher frame rates.
        die.GetComponent<Rigidbody>().AddTorque(Random.insideUnitSphere * jostleTorque / Time.deltaTime, ForceMode.Impulse);
	}

   public void slideCamera(){
        Vector3 slideInPosition = diceCameraResetPosition;
        // Keeps the reset x and moves to fixed y 21.5 and z -0.5 through Tin's localPositionTo
        // with 0.6.
        slideInPosition.z = -.5f;
        slideInPosition.y = 21.5f;
        diceCamera.transform.localPositionTo(0.6f,slideInPosition);
    }

    public void reset(){
        // Clearing isThrowing ends checkDiceTiming's loop and Update's per-die work; dice are
        // scattered within 1.5 units of the thrower, put to sleep and hidden.
        isThrowing = false;
        diceCount = 0;
        
        foreach(GameObject die in dice){
            die.transform.position = transform.position + (Random.insideUnitSphere * 1.5f);
            die.GetComponent<Rigidbody>().Sleep();
            die.SetActive(false);
        }
        foreach(GameObject shad in diceShadows){
            shad.SetActive(false);
        }

		touchCollector.SetActive(false);
    }

	/// <summary>
	/// Dice are handed out in the dictionary's key order, each group taking consecutive indices
	/// colored from RollColors or grey. For example {"a":2,"b":1} colors dice 0 and 1 for "a" and
	/// die 2 for "b", and three dice are thrown.
	/// </summary>
	public void RollFromDict(Dictionary<string,int> rolls){
		int diceToThrow = 0;
		foreach(string chaID in rolls.Keys){
			Color cColor = RollColors.ContainsKey(chaID) ? RollColors[chaID] : Color.grey;
			for(int i=0;i<rolls[chaID];i++){
				setDiceColor(cColor,diceToThrow);
				diceToThrow++;
			}
		}
		Debug.Log("Rolling " + diceToThrow + " dice for " + rolls.Count + " users");
		diceCamera.enabled = true;
		
		touchCollector.SetActive(true);
		diceCount = diceToThrow;
		doThrowDice(diceToThrow);
		StartCoroutine(checkDiceValues());
		StartCoroutine(checkDiceTiming());
		BBNotificationServer.instance.postNotification("BBDiceWallStartMoving");
	}

	/// <summary>
	/// With no color the dice keep whatever colors they had from earlier calls.
	/// </summary>
	public void throwDice(int diceCount,Color? c = null){
		if(c != null){
			for(int i=0;i<diceCount;i++){
				setDiceColor(c.Value,i);
			}	
		}
		diceCamera.enabled = true;
		
		touchCollector.SetActive(true);
		doThrowDice(diceCount);
		StartCoroutine(checkDiceValues());
		StartCoroutine(checkDiceTiming());
		BBNotificationServer.instance.postNotification("BBDiceWallStartMoving");
	}

	IEnumerator checkDiceValues(){
		bool rollFinished = false;
		// Polls every 0.05 s and reports only when all dice are asleep and the jostle countdown
		// has run out.
		while(rollFinished == false || countDownTicks > 0){
			yield return new WaitForSeconds(0.05f);
			rollFinished = allDiceAreSleeping();
		}
		reportDiceValues();
		
        BBNotificationServer.instance.postNotification("BBDiceWallStopMoving");
	}
	/// <summary>
	/// An empty throw reports a single 4, so callers always get at least one value.
	/// </summary>
	public void reportDiceValues(){
		isThrowing = false;
		ArrayList DiceValueArray = new ArrayList();
		for(int i=0;i<diceCount;i++){
			DiceValueArray.Add(rollValue(dice[i]));
		}
		if(DiceValueArray.Count == 0){
			DiceValueArray.Add(4);
		}
		if(rollAction != null) {rollAction(DiceValueArray);}
	}
	/// <summary>
	/// True as soon as any die in the whole array is asleep.
	/// </summary>
	public bool someDiceAreSleeping() {
		foreach (GameObject die in dice){
			if(die.GetComponent<Rigidbody>().IsSleeping()){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Checks every die in the array, including ones not thrown this roll.
	/// </summary>
	public bool allDiceAreSleeping () {
		foreach (GameObject die in dice){
			if(die.GetComponent<Rigidbody>().IsSleeping() == false){
				return false;
			}
		}
		return true;
	}

	#region throwing
	public void doThrowDice(int numberOfDice){
		// The retainer wall is off for 0.15 s so the dice can pass; reactivateRetainer turns it
		// back on.
		retainerWall.SetActive(false);

		float vol;
        // Sound plays only when BBSoundFX.GetSFX returns true, at the volume it gives.
        if (BBSoundFX.GetSFX(out vol)) {
            GetComponent<AudioSource>().volume = vol;
            GetComponent<AudioSource>().Play();
        }
		
		// The stored skin index, 0 by default, goes to each die's activateDieForSkin; dice without
		// that receiver are skipped silently.
		int skin = Data.Get<int>("DiceSkin",0);
		isThrowing = true;
		diceCount = numberOfDice;
		Vector3 throwForce = throwVector;
		for(int i=0;i<diceCount;i++){
			dice[i].SetActive(true);
            dice[i].SendMessage("activateDieForSkin", skin, SendMessageOptions.DontRequireReceiver);
            diceShadows[i].SetActive(true);
			dice[i].transform.rotation = Random.rotation;
			Vector3 forceVector = new Vector3(Random.Range(-randomVector.x,randomVector.x),Random.Range(-randomVector.y,randomVector.y),Random.Range(-randomVector.z,randomVector.z));
			// Launch force is (throwVector + jitter) * 5; with the default throwVector of down 1
			// and zero randomVector, that is (0,-5,0).
			throwForce = (throwVector + forceVector) * 5;
			dice[i].GetComponent<Rigidbody>().AddForce(throwForce);
			
			// Spin has a fixed magnitude of throwTorque in a random direction.
			Vector3 torque = Random.onUnitSphere * throwTorque;
			dice[i].GetComponent<Rigidbody>().AddTorque(torque);

		}
		StartCoroutine(reactivateRetainer());
	}

	IEnumerator reactivateRetainer(){
		yield return new WaitForSeconds(0.15f);
		retainerWall.SetActive(true);
	}
	#endregion


	#region COIN

	/// <summary>
	/// Console entry point that throws 30 coins through the shared instance.
	/// </summary>
	[ConsoleCommand("testcoins", "Tests throwing coins", "", false)]
	public static void TestCoins(params string[] args){
		BBDiceThrower.instance.ThrowCoins(30);
	}

    public void ThrowCoins(int number){
        float vol;
        if (BBSoundFX.GetSFX(out vol)) {
            GetComponent<AudioSource>().volume = vol;
            GetComponent<AudioSource>().Play();
        }

        // Coins are spawned 0.06 s apart.
        StartCoroutine(ThrowCoinsRoutine(number, 0.06f));
    }

    private IEnumerator ThrowCoinsRoutine (int number, float delay = 0) {
        List<GameObject> coins = new List<GameObject>();
        
        for (int i = 0; i < number; i++) {
            // Spawning stops early when the pool returns null.
            GameObject coin = ObjectMaster.Spawn ("coin");
            if (coin == null) {
                break;
            }

            coin.transform.position = transform.position + (Random.insideUnitSphere * 3.5f);
            coin.transform.rotation = Random.rotation;

            Vector3 force =  throwVector + new Vector3(
                Random.Range(-randomVector.x,randomVector.x),
                Random.Range(-randomVector.y,randomVector.y),
                Random.Range(-randomVector.z,randomVector.z)
            );

            coin.GetComponent<Rigidbody>().AddForce(force);
            
            Vector3 torqueRandom = randomVector * 100;

            coin.GetComponent<Rigidbody>().AddTorque(new Vector3(
                Random.Range(-torqueRandom.x, torqueRandom.x),
                Random.Range(-torqueRandom.y, torqueRandom.y),
                Random.Range(-torqueRandom.z, torqueRandom.z)
            ));

            // The shadow starts at y -0.3 under the coin and follows it through its target.
            TrackingShadow shadow = ObjectMaster.Spawn("shadow").GetComponent<TrackingShadow>();

            Vector3 shadowPos = coin.transform.position;
            shadowPos.y = -0.3f;
            shadow.transform.position = shadowPos;
            shadow.target = coin.transform;
            
            // Guardar los objectos creados                                                        
            coins.Add(coin);
            coins.Add(shadow.gameObject);

            yield return new WaitForSeconds(delay);
        }
        
        foreach (GameObject obj in coins) {
            // Lifetimes start only after the last coin is spawned, so every coin and shadow gets 3
            // s from that moment.
            obj.GetComponent<ObjectPoolReference>().StartLifetime(3f);
        }

        yield return StartCoroutine (reactivateRetainer());
    }

    [ConsoleCommand("conjure", "Conjure {1} number of object {0} (delay of {2} secs)", "", false)]
    public static void ConjureObject(params string[] args) {
        // Arguments are id, then an optional count (default 1) and delay in seconds (default
        // 0.02); an unknown id is logged and nothing is spawned.
        string id = args[0];

        if (!ObjectMaster.Contains(id)) {
            TIN.Log("Could not find spawnable object called " + id);
            return;
        }

        int count = (args.Length > 1) ? args[1].ParseInt () : 1;
        float delay = (args.Length > 2) ? args[2].ParseFloat () : 0.02f;

        instance._ConjureObject (id, count, delay);
    }

	public void _ConjureObject (string id, int number, float delay = 0.02f) {
		StartCoroutine (ConjureObjectsRoutine (id, number, delay));
	}

	private IEnumerator ConjureObjectsRoutine(string id, int number, float delay = 0) {
        List<GameObject> objs = new List<GameObject>();
        
        for (int i = 0; i < number; i++) {
            GameObject obj = ObjectMaster.Spawn (id);
            if (obj == null) {
                break;
            }

            obj.transform.position = transform.position + (Random.insideUnitSphere * 1f);
            obj.transform.rotation = Random.rotation;

            Rigidbody rigid = obj.GetComponent<Rigidbody>();

            Vector3 force =  throwVector + new Vector3(
                Random.Range(-randomVector.x,randomVector.x),
                Random.Range(-randomVector.y,randomVector.y),
                Random.Range(-randomVector.z,randomVector.z)
            );

            // The int overload of Random.Range excludes its upper bound, so the force multiplier
            // is 4, 5, 6 or 7.
            rigid.AddForce(force * Random.Range(4, 8));
            
            // Torque range scales randomVector by a float between 70 and 200, applied as an
            // impulse.
            Vector3 torqueRandom = randomVector * Random.Range(70f, 200f);

            rigid.AddTorque (new Vector3(
                Random.Range(-torqueRandom.x, torqueRandom.x),
                Random.Range(-torqueRandom.y, torqueRandom.y),
                Random.Range(-torqueRandom.z, torqueRandom.z)
            ), ForceMode.Impulse );

            // Guardar los objectos creados                                                        
            objs.Add(obj);

            
            // The shadow is optional: it is looked up as the id plus " shadow", and a missing one
            // is skipped.
            GameObject shadowGO = ObjectMaster.Spawn (id + " shadow");
            if (shadowGO != null) {
                TrackingShadow shadow = shadowGO.GetComponent<TrackingShadow>();

                Vector3 shadowPos = obj.transform.position;
                shadowPos.y = -0.3f;
                shadow.transform.position = shadowPos;
                shadow.target = obj.transform;

                objs.Add(shadow.gameObject);
            }

            // A delay of 0 spawns every object in the same frame.
            if (delay > 0) {
                yield return new WaitForSeconds(delay);
            }
        }
        
        foreach (GameObject obj in objs) {
            obj.GetComponent<ObjectPoolReference>().StartLifetime(3f);
        }

        yield return StartCoroutine (reactivateRetainer());
    }
	#endregion

	#region value
	/// <summary>
	/// Compares each local axis with world up; a dot above 0.75 (about 41°) decides the face:
	/// forward up 3, down 4; right up 2, down 5; up up 1, down 6. Otherwise the axis with the
	/// largest absolute dot wins, and ties go to the earlier axis because the checks use strict
	/// &gt;. For example forward 0.6, right -0.7, up 0.39 gives 5.
	/// </summary>
	public int rollValue(GameObject die){
		
		int rollValue = 4;
		float largestDot = 0;

		// 3 - 4
		float forwardDot = Vector3.Dot(die.transform.forward,Vector3.up);
		if(forwardDot > 0.75f){
			return 3;
		}else if(forwardDot < -0.75f){
			return 4;
		}
		
		// 2 - 5
		float rightDot = Vector3.Dot(die.transform.right,Vector3.up);
		if(rightDot > 0.75f){
			return 2;
		}else if(rightDot < -0.75f){
			return 5;
		}
		
		// 1 - 6
		float upDot = Vector3.Dot(die.transform.up,Vector3.up);
		if(upDot > 0.75f){
			return 1;
		}else if(upDot < -0.75f){
			return 6;
		}

		rollValue = 4;
		if(forwardDot > 0){
			rollValue = 3;
		}
		largestDot = forwardDot;
		
		if(Mathf.Abs(rightDot) > Mathf.Abs(largestDot)){
			largestDot = rightDot;
			rollValue = 2;
			if(rightDot < 0){
				rollValue = 5;
			}
		}

		if(Mathf.Abs(upDot) > Mathf.Abs(largestDot)){
			largestDot = upDot;
			rollValue = 1;
			if(upDot < 0){
				rollValue = 6;
			}
		}

		return rollValue;
			
	}
	#endregion 

	#region Colors
	public void setAllDiceColor(Color meshColor){
		for(int i=0;i<maxDice;i++){
			setDiceColor(meshColor, i);
		}
	}

	 /// <summary>
        ///  Change the color of a die
        /// </summary>
        /// <param name="meshColor">Color (RGB)</param>
        /// <param name="index">Die Index</param>
	public void setDiceColor(Color meshColor, int index){
		// A die without a BBDie component keeps its color with no error.
		var die = dice[index].GetComponent<BBDie>();

		if (die != null) {
			die.setDieColor (meshColor);
		}
	} 
	#endregion

	#region Safety


	/// <param name="outcomes">The list of conditionals to check for each roll</param>
	/// <param name="rolls">the name and qty of rolls per user. an empty string ID is used if this is null</param>
	public void RollAndCompareOutcomes(List<Hashtable> outcomes, Dictionary<string, int> rolls) {
		// rollAction is replaced and stays set for later throws. Null rolls throw two dice under
		// the empty ID, but the lambda still passes null to CompareOutcomes, which then sums all
		// dice as "player".
		rollAction = (rollarray) => CompareOutcomes (rollarray, outcomes, rolls);
		RollFromDict(rolls ?? new Dictionary<string, int> { { String.Empty, 2 } });
	}

	/// <summary>
	/// With rolls given, dice are consumed in key order: rollmap holds each group's total, while
	/// rollval sums only the "player", "default" and empty-ID groups. For example
	/// {"player":2,"foe":1} with [3,5,2] gives player 8, foe 2 and rollval 8.
	/// </summary>
	public void CompareOutcomes (ArrayList rollarray, List<Hashtable> outcomes, Dictionary<string, int> rolls, string defaultRollID = "rollObject") {

		Hashtable results = new Hashtable ();

		int rollval = 0;

		//take rolls and generate numerical values
		if (rolls != null) {
			rollval = 0;
			int diceIndex = 0;
			Hashtable rollmap = new Hashtable ();
			foreach(string rollID in rolls.Keys) {
				int groupTotal = 0;
				for (int n = 0; n < rolls [rollID]; n++) {
					// A missing die is logged and skipped, so that group's total is smaller.
					if (diceIndex >= rollarray.Count) {
						UnityEngine.Debug.LogError ("[Roll Link] Error - requires more dice than are given! Has " + rollarray.Count + ", requires " + diceIndex);
						continue;
					}

					if (rollID == "player" || rollID == "default" || rollID == String.Empty) {
						rollval += (int)rollarray [diceIndex];
					}
					groupTotal += (int)rollarray [diceIndex];
					diceIndex++;
				}
				rollmap [rollID] = groupTotal;
			}
			results ["rolls"] = rollmap;
		} else {
			rollval = 0;
			foreach (int rollvalue in rollarray) {
				rollval += rollvalue;
			}
			results ["rolls"] = new Hashtable ();
			(results ["rolls"] as Hashtable) ["player"] = rollval;
		}

		//sort through each roll, testing filter as we go
		//Outcomes act as rules
		if (outcomes != null) {
			foreach (Hashtable outcome in outcomes) {
				// An outcome without a condition is evaluated as "1"; every outcome that evaluates
				// to 1 is processed, so several can fire for one roll.
				string conditional = (outcome ["condition"] != null) ? (outcome ["condition"] as string) : "1";
				if (Mercury.MercuryFilter.evaluateString (conditional, results ["rolls"] as Hashtable) == 1) {
					//roll passes, run attempt one to process the data
					results ["title"] = outcome ["title"];
					// Every key except condition is copied, with string, Hashtable and ArrayList
					// values run through ReplaceValues against the roll map; values of other types
					// are not copied.
					foreach (String key in outcome.Keys) {
						if (key == "condition") { continue; }//don't include conditional
						if (outcome [key] is string) {
							results [key] = Mercury.MercuryFilter.ReplaceValues (outcome [key] as String, results ["rolls"] as Hashtable);
						} else if (outcome [key] is Hashtable) {
							results [key] = Mercury.MercuryFilter.ReplaceValues (outcome [key] as Hashtable, results ["rolls"] as Hashtable);
						} else if (outcome[key] is ArrayList) {
							results [key] = Mercury.MercuryFilter.ReplaceValues(outcome[key] as ArrayList, results["rolls"] as Hashtable);
						}
					}

					//got results, attempt to run the delegate or try to process regularly
					if (!((outcome ["delegate"] as String).IsNullOrEmpty())) {
						if (!MercuryMouseActions.doChunk (outcome ["delegate"] as String, results.ToDict ())) {
							rollDelegate.SendMessage (outcome ["delegate"] as String, results);
						}
					} else if (!(outcome ["gameID"] as String).IsNullOrEmpty ()) {
						//no delegate, apply as default thing
						int quantity = (outcome ["qty"] != null) ? (Mercury.MercuryFilter.ReplaceValues (outcome ["qty"] as String, results ["rolls"] as Hashtable).ParseInt ()) : 1;
						var drop = new BBInventoryItem(outcome ["gameID"] as String, "roll", outcome ["gameID"] as String, quantity, 0);
						BBGameController.instance.character.pickupItem(drop);
					}
				}
			}
		} else {
			// Without outcomes, the summed rollval becomes the quantity of a defaultRollID item.
			var drop = new BBInventoryItem(defaultRollID, "roll", defaultRollID, rollval, 0);
			BBGameController.instance.character.pickupItem(drop);
		}
	}
	
	#endregion
}
