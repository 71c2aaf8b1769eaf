/*
 * Holds scene-wide sprite, font and prefab references on one MonoBehaviour that registers itself
 * in Awake, so the static helpers read from whichever instance woke last. Init spawns the
 * configured prefabs in order. The lookups return portraits by index, name or at random, or load
 * sprites and button layouts from Resources paths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using Tin.Dictionaries;

public class ResourceMaster : MonoBehaviour {
	public static ResourceMaster instance;
	
	[System.Serializable]
	public struct TinInitialiser{
		public string Name;
		public string ResourceDirectory;
		public Transform Parent;
		public string InitialiseMessage;
	}
	
	public TinInitialiser[] ObjectsOnInit;
	
	public Sprite[] Portraits;
	public Sprite[] MapIcons;
	public TMPro.TMP_FontAsset MapFont;
	public UnityObjectSet PreLoadedResources;
	
	void Awake(){
		instance = this;
	}
	
	public List<GameSkin> Skins;
	
	/// <summary>
	/// Coroutine: for each entry, loads the prefab, instantiates it, parents it, sends the init
	/// message and then renames it. It yields a frame once more than seven frames' worth of
	/// deltaTime has passed since the last yield.
	/// </summary>
	public IEnumerator Init(){
	
		float currtime = Time.time;
		float checktime = Time.time;
	
		for(int i = 0; i < ObjectsOnInit.Length; i++){
			GameObject pref = Resources.Load(ObjectsOnInit[i].ResourceDirectory) as GameObject;
			GameObject spawned = Instantiate(pref);
			spawned.transform.SetParent(ObjectsOnInit[i].Parent);
			
			spawned.SendMessage(ObjectsOnInit[i].InitialiseMessage);
			spawned.name = ObjectsOnInit[i].Name;

			checktime = Time.time;
			if(checktime - currtime > Time.deltaTime * 7.0f){
				currtime = checktime;
				yield return null;
			}
		}
	}
	
	public static Sprite RandomPortrait(){
		return instance.Portraits[UnityEngine.Random.Range(0, instance.Portraits.Length)];
	}
	
	/// <summary>
	/// Wraps an index one step past either end and writes it back through ref: with 5 portraits, -1
	/// becomes 4 and 5 becomes 0. Indices further out, such as 12, also become 0 or the last index.
	/// </summary>
	public static Sprite GetPortrait(ref int i){
		if(i < 0){
			i = instance.Portraits.Length - 1;
		}else if(i >= instance.Portraits.Length){
			i = 0;
		}
		
		return instance.Portraits[i];	
	}
	
	/// <summary>
	/// Returns the first portrait when no name matches.
	/// </summary>
	public static Sprite GetPortraitByName(string s){
		for(int i = 0; i < instance.Portraits.Length; i++){
			if(instance.Portraits[i].name == s){
				return instance.Portraits[i];
			}
		}
		return instance.Portraits[0];
	}
	
	public static Sprite GetSprite(string name){
		return Resources.Load<Sprite>("Assets/Sprites/" + name);
	}
	
	public static Tin.ButtonLayout GetButtonLayout(string name){
		return Resources.Load<Tin.ButtonLayout>("Assets/ButtonLayouts/" + name);
	}
	
	/// <summary>
	/// A null or unlisted type keeps "default". SKILL, ROLL and STAT share the roll layout, and
	/// ITEM and KEY share the item layout.
	/// </summary>
	public static Tin.ButtonLayout GetButtonLayout(LinkType? t){
		string name = "default";
		if(t != null){
			switch(t){
				case(LinkType.ARROW):{
					name = "default";
				}break;
				case(LinkType.BLOCK):{
					name = "block";
				}break;
				case(LinkType.SKILL):{
					name = "roll";
				}break;
				case(LinkType.COMBAT):{
					name = "fight";
				}break;
				case(LinkType.TRADE):{
					name = "trade";
				}break;
				case(LinkType.ROLL):{
					name = "roll";
				}break;
				case(LinkType.STAT):{
					name = "roll";
				}break;
				case(LinkType.RIDDLE):{
					name = "random";
				}break;
				case(LinkType.ITEM):{
					name = "item";
				}break;
				case(LinkType.KEY):{
					name = "item";
				}break;
			}
		}
		return Resources.Load<Tin.ButtonLayout>("Assets/ButtonLayouts/" + name);
	}
	

	
	
	
	
}
