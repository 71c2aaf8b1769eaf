/*
 * Builds a UI map from lists of location and link data. GenerateMapObjects stores the data, canvas
 * and sizes, then creates one location object per entry under LocationParent and keys it by id in
 * LocationObjects. A second pass wires each entrance into exit and entry relations.
 * _GenerateLinkObjects reads those same Locations and LocationObjects, so it only works after
 * generation has run; it draws one curved UILine per distinct source-to-target exit. AutoScale
 * fits the parent rect around the outermost locations. The Mercury.Map structs hold the
 * serializable location and link data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Tin.Dictionaries;
using System.Linq;
using System;

namespace Mercury
{
	public class MercuryMap : MonoBehaviour
	{
		public MapLocation left;
		public MapLocation right;
		public MapLocation top;
		public MapLocation bottom;

		public bool showGizmos;
		public bool CoordsFromMapTag;
		public float positionBuffer = 30;
		bool redraw = true;


		//Prefabs plz
		public GameObject LocationPrefab;
		public GameObject LinkPrefab;
		//Where the Location data is stored
		public List<Map.Location> Locations;
		//Where the Link data is stored
		public List<Map.Link> Links;
		//Where the generated objects are stored
		public MonoSet LocationObjects;
		public Dictionary<string, GameObject> LinkObjects;


		/// <summary>
		/// Maps each trimmed line start position to the trimmed end positions drawn from it;
		/// rebuilt at the start of every _GenerateLinkObjects run.
		/// </summary>
		public Dictionary<Vector2, List<Vector2>> linesDrawn;

		[SerializeField] int startingLocationId;
		
		public MapLocation startingLocation = null;
		Canvas _Canvas;
		public GameObject LocationParent;
		public GameObject LinkParent;
		public Texture lineTexture;
		public float LineWidth = 5;
		public Color LineColor = Color.white;
		/// <summary>
		/// Every UILine created by the latest link generation; DeleteLines empties it.
		/// </summary>
		List<UILine> vectors = new List<UILine> ();
		Transform oldtrans;
		/// <summary>
		/// Source id to target ids that already have a line. Direction matters, so A to B and B to
		/// A are tracked separately.
		/// </summary>
		Dictionary<string, List<string>> linesgenerated;
		/// <summary>
		/// Divisors applied to the source location's width to pull line ends off the circles. With
		/// width 50, the start moves 50/5 = 10 units toward the target and the end moves 50/2 = 25
		/// units back toward the source.
		/// </summary>
		public float sourcedistance = 5;
		public float targetdistance = 2;
		/// <summary>
		/// Only fades link visuals by zeroing the alpha of every CanvasGroup under LinkParent; the
		/// objects stay alive, unlike with DeleteLines.
		/// </summary>
		public void HideLinks()
		{
			var linkFrames = LinkParent.GetComponentsInChildren<CanvasGroup>();
			foreach (var link in linkFrames)
			{
				link.alpha = 0f;
			}
		}
		public void GenerateMapObjects(List<Map.Location> loc, List<Map.Link> lnks, Canvas c, float positionBuffer, int startingLocationId, float circleSize, float lineSize)
		{
			// Returns before storing anything, so the previous data and canvas stay in place when
			// a prefab is missing.
			if (LocationPrefab == null || LinkPrefab == null)
			{
				Debug.LogError("Location/Link Prefab could not be found!");
				return;
			}
			this.startingLocationId = startingLocationId;

			this.LineWidth = lineSize;

			Locations = loc;
			Links = lnks;
			_Canvas = c;
			_GenerateMapObjects(positionBuffer: positionBuffer, circleSize: circleSize);
		}
		private void _GenerateMapObjects(float positionBuffer, float circleSize)
		{
			_GenerateLocationObjects(positionBuffer, circleSize: circleSize);
		}

		public void _GenerateLocationObjects(float positionBuffer, float circleSize)
		{
			Debug.Log("Generating Locations Objects...");

			this.positionBuffer = positionBuffer;
			LocationObjects = new MonoSet();
			List<Sprite> iconoptions = ResourceMaster.instance.MapIcons.ToList<Sprite>();
			Debug.Log("Found " + iconoptions.Count + "sprites");
			for (int i = 0; i < Locations.Count; i++)
			{
				GameObject lobj = GameObject.Instantiate(LocationPrefab);

				lobj.transform.SetParent(LocationParent.transform,false);



				lobj.name = "Location " + Locations[i].id +": Section ";

				Locations[i].sectionID.ForEach(s => lobj.name += s + ",");


				MapLocation location = lobj.GetComponent<MapLocation>();

				RectTransform rec = lobj.GetComponent<RectTransform>();

				// circleSize sets both width and height, and _GenerateLinkObjects later reads this
				// width to trim line ends.
				lobj.GetComponent<RectTransform>().sizeDelta = new Vector2(circleSize, circleSize);

				if (CoordsFromMapTag)
				{
					// Expects an id such as "3, -2": spaces are removed, giving an offset of
					// (3,-2). With positionBuffer 30, the object moves by (90,-60) from the
					// prefab's position.
					var pieces = Locations[i].id.Split(',');
					var x = float.Parse(pieces[0].Replace(" ", string.Empty));
					var y = float.Parse(pieces[1].Replace(" ", string.Empty));

					Vector3 off = new Vector3(x, y);


					rec.position = rec.position + off * positionBuffer;
				}
				else
				{
					// Without map coordinates, every location starts at the same anchored point;
					// only the starting location's exits are spread out afterwards.
					lobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, positionBuffer);
				}
				location.sections = Locations[i].sectionID;

				location.label = string.Empty;

				// Label joins the section ids with a trailing comma, e.g. sections 2 and 5 give
				// "2,5,".
				Locations[i].sectionID.ForEach(s => location.label += s + ",");

				location.id = Locations[i].id;


				if (Locations[i].icon != string.Empty)
				{
					location.image.sprite = iconoptions.Find(s => s.name == Locations[i].icon);
				}
				// Covers both an unmatched icon name and an empty icon with no sprite set on the
				// prefab. The first sprite whose name contains "default_" is used instead.
				if (location.image.sprite == null)
				{


					location.image.sprite = iconoptions.Find(s => s.name.Contains("default_"));

				 }
				location.image.color = Color.black;



				//Set Location Description
				location.SetDescription(Locations[i].description);


				LocationObjects[Locations[i].id] = location;
			}

			// Wiring runs in a separate pass so that every id an entrance refers to already has an
			// object in LocationObjects.
			for (int i = 0; i < Locations.Count; i++)
			{
				foreach (var l in Locations[i].entrances)
				{


					MapLocation src = LocationObjects[l.sourceID] as MapLocation;
					MapLocation target = LocationObjects[l.targetID] as MapLocation;

					src.AddExit(target);
					target.AddEntry(src);
					src.ChangeState(true, 0, 0);
					target.ChangeState(true, 0, 0);
				}
			}
			Debug.Log("Generated Locations");
			//Starting Location

			if (!CoordsFromMapTag)
			{
				startingLocation = null;

				// The loop does not break, so if several locations contain startingLocationId, the
				// last one enumerated wins.
				foreach (var l in LocationObjects)
				{
					var loc = l.Value as MapLocation;
					loc.image.color = Color.black;
					if ((loc.sections.Contains(startingLocationId)))
					{
						startingLocation = loc;
					}
				}


				if (startingLocation != null)
				{
					startingLocation.PullExitsCloseRandom(positionBuffer,true);
				}
				else
				{
					Debug.LogError("No starting location found");
				}

			}
		}



		/// <summary>
		/// Empties the line bookkeeping and destroys every descendant of LinkParent.
		/// GetComponentsInChildren also returns LinkParent itself, which is kept. The null check
		/// skips entries that DestroyImmediate has already destroyed along with an earlier parent.
		/// </summary>
		public void DeleteLines()
		{
			if (vectors != null)
			{
				vectors.Clear();
			}
			if (linesgenerated != null)
			{
				linesgenerated.Clear();
			}

			var lines = LinkParent.GetComponentsInChildren<Transform>();
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i] != null)
				{if (lines[i] != LinkParent.transform)
					{
						GameObject.DestroyImmediate(lines[i].gameObject);
					}
				}

			}
		}


		/// <summary>
		/// Fits the parent rect around the extreme anchored positions with 20 units of padding. For
		/// x from -100 to 300 and y from -50 to 200, offsetMin becomes (-120,-70) and offsetMax
		/// becomes (320,220).
		/// </summary>
		public void AutoScale()
		{
			if (startingLocation == null)
			{
				foreach (var l in LocationObjects)
				{
					var loc = l.Value as MapLocation;
					if ((loc.sections.Contains(startingLocationId)))
					{
						startingLocation = loc;
					}
				}
			}

			if (startingLocation == null)
			{
				Debug.LogError("No starting location found");
				return;
			}
			// All four extremes start at the starting location, so the box always contains it even
			// if no other location lies farther out.
			left = startingLocation;
			right = startingLocation;
			top = startingLocation;
			bottom = startingLocation;

			foreach (var l in LocationObjects)
			{
				if (l.Value.GetComponent<RectTransform>().anchoredPosition.x < left.GetComponent<RectTransform>().anchoredPosition.x)
				{
					left = l.Value as MapLocation;
				}
				if (l.Value.GetComponent<RectTransform>().anchoredPosition.x > right.GetComponent<RectTransform>().anchoredPosition.x)
				{
					right = l.Value as MapLocation;
				}
				if (l.Value.GetComponent<RectTransform>().anchoredPosition.y < bottom.GetComponent<RectTransform>().anchoredPosition.y)
				{
					bottom = l.Value as MapLocation;
				}
				if (l.Value.GetComponent<RectTransform>().anchoredPosition.y > top.GetComponent<RectTransform>().anchoredPosition.y)
				{
					top = l.Value as MapLocation;
				}
			}
			RectTransform rect = transform.parent.GetComponent<RectTransform>();
			var ppl = LocationParent.GetComponent<RectTransform>();
			float width = ppl.rect.width;
			float height = ppl.rect.height;
			Vector2 minpos = new Vector2(left.GetComponent<RectTransform>().anchoredPosition.x, bottom.GetComponent<RectTransform>().anchoredPosition.y);
			Vector2 maxpos = new Vector2(right.GetComponent<RectTransform>().anchoredPosition.x, top.GetComponent<RectTransform>().anchoredPosition.y);
			rect.offsetMin = minpos - Vector2.one * 20;
			rect.offsetMax = maxpos + Vector2.one * 20;
			// Forces the layout to apply the new offsets before LocationParent is moved back to
			// its parent's origin.
			Canvas.ForceUpdateCanvases();
			LocationParent.transform.localPosition = Vector3.zero;
		}
		/// <summary>
		/// Records the pair as a side effect: the first call for a pair returns false and stores
		/// it, and later calls for the same pair return true. It creates the dictionary lazily.
		/// </summary>
		bool HasLine(Map.Link ll)
		{
			if (linesgenerated == null)
			{
				linesgenerated = new Dictionary<string, List<string>>();
			}

			if (!linesgenerated.ContainsKey(ll.sourceID))
			{
				linesgenerated[ll.sourceID] = new List<string>();
				linesgenerated[ll.sourceID].Add(ll.targetID);
			}
			else
			{
				if (linesgenerated[ll.sourceID].Contains(ll.targetID))
				{
					return true;
				}
				else
				{
					linesgenerated[ll.sourceID].Add(ll.targetID);
				}
			}
			return false;
		}

		/// <summary>
		/// Needs linesDrawn to be non-null; _GenerateLinkObjects creates it before the first call.
		/// </summary>
		void AddLine(Map.Link l, Vector2 one, Vector2 two)
		{

			if (linesDrawn.ContainsKey(one))
			{
				linesDrawn[one].Add(two);
			}
			else
			{
				List<Vector2> targets = new List<Vector2>();
				targets.Add(two);
				linesDrawn.Add(one, targets);

			}
		}
		public void _GenerateLinkObjects()
		{
			linesDrawn = new Dictionary<Vector2, List<Vector2>>();
			// Runs before any drawing so that HasLine starts from an empty record and old line
			// objects are gone.
			DeleteLines();
			Debug.Log("Generating Link Objects...");
			if (_Canvas == null)
			{
				_Canvas = GetComponentInParent<Canvas>();
			}
			for (int i = 0; i < Locations.Count; i++)
			{
				if (Locations[i].exits != null)
				{
					for (int j = 0; j < Locations[i].exits.Count; j++)
					{
						Map.Link ld = Locations[i].exits[j];

						Vector2 sourcePos = LocationObjects[ld.sourceID].GetComponent<RectTransform>().position;

						Vector2 targetPos = LocationObjects[ld.targetID].GetComponent<RectTransform>().position;

						if (HasLine(ld))
						{
							continue;
						}
						Vector2 dirsource = targetPos - sourcePos;
						dirsource.Normalize();
						Vector2 trim = dirsource * LocationObjects[ld.sourceID].GetComponent<RectTransform>().rect.width;
						// Crossing the direction with forward yields a unit perpendicular. From
						// (0,0) to (100,0) it is (0,-1), so both inner control points sit half a
						// unit below the straight line.
						Vector2 bow = Vector3.Cross(targetPos - sourcePos, Vector3.forward).normalized;
						sourcePos = sourcePos + trim / sourcedistance;

						targetPos = targetPos - trim / targetdistance;
						var line = GameObject.Instantiate<GameObject>(LinkPrefab).GetComponent<UILine>();
						line.rectTransform.SetParent(LinkParent.transform);
						line.LineThickness = LineWidth;
						line.texture = lineTexture;
						line.color = LineColor;

						line.Points = new Vector2[]{
							sourcePos,
							Vector2.Lerp(sourcePos,targetPos,0.3f)+bow/2,
							Vector2.Lerp(sourcePos,targetPos,0.7f)+bow/2,
							targetPos
					};
						vectors.Add(line);
						AddLine(ld, sourcePos, targetPos);
						(LocationObjects[ld.sourceID] as MapLocation).AddLine(line, ((LocationObjects[ld.targetID] as MapLocation).sections));
						(LocationObjects[ld.targetID] as MapLocation).AddLine(line, ((LocationObjects[ld.sourceID] as MapLocation).sections));
					}
				}
			}
			Debug.Log("Generated Links");
		}
	}
}
namespace Mercury.Map{
	[Serializable]
	public struct Location
	{
		public string id;
		/// <summary>
		/// The constructor starts this list with one section; the generator matches
		/// startingLocationId against these values.
		/// </summary>
		public List<int> sectionID;
		public List<Link> entrances;
		public List<Link> exits;
		public string description;

		/// <summary>
		/// Left empty by the constructor, in which case generation keeps the prefab sprite or falls
		/// back to a "default_" icon.
		/// </summary>
		public string icon;

		public Location(string i, int s)
		{
			id = i;
			sectionID = new List<int>();
			sectionID.Add(s);
			entrances = new List<Link>();
			exits = new List<Link>();
			description = string.Empty;
			icon = string.Empty;

		}
	}
	[Serializable]
	public struct Link
	{
		/// <summary>
		/// These ids must equal a Location.id, because both generation passes look the endpoints up
		/// in LocationObjects by these keys.
		/// </summary>
		public string sourceID;
		public string targetID;
		public int sourceSection;
		public int targetSection;

		public Link(string s, string t, int sSec, int tSec)
		{
			sourceID = s;
			targetID = t;
			sourceSection = sSec;
			targetSection = tSec;
		}
	}
}
