/*
 * Shows one location on the book map: the section numbers it stands for, links to its entry and
 * exit nodes, and connecting lines keyed by the section number at the other end. On the
 * BBCharacterDidUpdate notification or the ViewMap event, CheckEnable hides everything and greys
 * the node and lines for sections in the player's visit record. It then shows the node in full for
 * the first section the current character has visited. The PullExits methods place exit nodes in a
 * row above this node, either once or across the whole graph, one level per frame. The recursive
 * walk uses the shared static Walked list so no node is placed twice.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using System;
using Tin;
using Tin.Dictionaries;
using Tin.Events;

[SelectionBase]
public class MapLocation : MonoBehaviour
{
	public Image image;
	public Text descriptionLabel;

	public TextMeshProUGUI labelText;

	/// <summary>
	/// Section numbers this node covers; CheckEnable tests each one.
	/// </summary>
	public List<int> sections;

	public string label;
	public string id;
	public string description;

	public List<MapLocation> entries;
	public List<MapLocation> exits;

	/// <summary>
	/// Keys are section numbers as strings, and values are line GameObjects. ChangeState and
	/// ChangeToGrey cast each value to GameObject and need a CanvasGroup on it.
	/// </summary>
	public UnityObjectSet lines;

	/// <summary>
	/// Whether the node is currently shown, black or grey; ShowDescription only acts when this is
	/// true.
	/// </summary>
	bool state = false;

	public void SetDescription( string description )
	{
		this.description = description;
		descriptionLabel.text = description;
		labelText.text = description;
	}

	public void ClearEntriesAndExits()
	{
		entries = new List<MapLocation>();
		exits = new List<MapLocation>();
		lines = new UnityObjectSet();
	}

	public void AddEntry( MapLocation mapLocation )
	{
		if( entries == null )
		{
			entries = new List<MapLocation>();
		}
		// Duplicates are ignored, so repeated calls keep each neighbour once.
		if( entries.Contains( mapLocation ) )
		{
			return;
		}
		entries.Add( mapLocation );
	}

	public void AddExit( MapLocation mapLocation )
	{
		if( exits == null )
		{
			exits = new List<MapLocation>();
		}
		if( exits.Contains( mapLocation ) )
		{
			return;
		}
		exits.Add( mapLocation );
	}

	public void AddLine( UILine line, List<int> otherside )
	{
		if( lines == null )
		{
			lines = new UnityObjectSet();
		}
		// One line is stored under every section number in otherside. A later call with the same
		// number replaces the earlier line.
		foreach( int item in otherside )
		{
			lines[ item.ToString() ] = line.transform.gameObject;
		}
	}

	void Start()
	{
		// If either system is not ready, no listeners are registered and the node keeps its scene
		// look.
		if( !BBNotificationServer.instance || !BBGameController.initialised )
		{
			return;
		}

		BBNotificationServer.instance.addObserver( gameObject, "BBCharacterDidUpdate", delegate ()
		{
			CheckEnable();
		} );

		EventDispatcher.AddEvent( EventFlag.Book.ViewMap, CheckEnable );

		labelText.font = ResourceMaster.instance.MapFont;
		labelText.UpdateFontAsset();

		// The node starts hidden; nothing shows until the first notification or event runs
		// CheckEnable.
		ChangeState( false, -1, -1 );
	}

	void OnDestroy()
	{
		if( BBNotificationServer.instance )
		{
			BBNotificationServer.instance.removeObserver( gameObject, "BBCharacterDidUpdate" );
		}
	}

	public void CheckEnable()
	{
		// Hiding first sets every line's alpha to 0; the -1 entry and exit values play no part
		// when visible is false.
		ChangeState( false, -1, -1 );

		// The order matters. Greying runs first, for every matching section. Then
		// ChangeState(true) turns the image black and raises only the current character's entry
		// and exit lines to full alpha, leaving other greyed lines at 0.3.
		for( int i = 0; i < sections.Count; i++ )
		{
			List<int> entrySections, exitSections;
			if( BBGameController.instance.Player.HasVisitedMapPosition( BBGameController.instance.book.ID, sections[ i ], out entrySections, out exitSections ) )
			{
				ChangeToGrey( entrySections, exitSections );
			}

		}

		for( int i = 0; i < sections.Count; i++ )
		{
			int entry, exit;
			if( BBGameController.instance.character.HasVisitedMapPosition( sections[ i ], out entry, out exit ) )
			{
				ChangeState( true, entry, exit );
				// Only the first visited section sets the shown entry and exit lines.
				break;
			}
		}
	}

	public void ChangeState( bool visible, int entry = 0, int exit = 0 )
	{
		if( lines != null )
		{
			foreach( string key in lines.Keys )
			{
				if( lines[ key ] == null )
				{
					continue;
				}
				if( !visible )
				{
					GameObject lineGo = (GameObject)lines[ key ];
					CanvasGroup canvasGroup = lineGo.GetComponent<CanvasGroup>();
					canvasGroup.alpha = 0;
					continue;
				}

				// When visible, only the lines keyed by entry or exit are set to 1. For example,
				// entry 12 and exit 40 match keys "12" and "40"; the other lines keep their alpha.
				if( key == entry.ToString() || key == exit.ToString() )
				{
					GameObject lineGo = (GameObject)lines[ key ];
					CanvasGroup canvasGroup = lineGo.GetComponent<CanvasGroup>();
					canvasGroup.alpha = 1;
				}
			}
		}
		state = visible;
		// Black when shown and clear when hidden; the greyed look is white at 35% alpha.
		image.color = visible ? Color.black : Color.clear;
		if( labelText != null )
		{
			labelText.gameObject.SetActive( visible );
		}
	}

	public void ChangeToGrey( List<int> entry, List<int> exit )
	{
		if( lines != null )
		{
			foreach( string key in lines.Keys )
			{
				if( lines[ key ] == null )
				{
					continue;
				}
				// Keys are parsed back to ints to compare them with the entry and exit lists.
				int numberKey = key.ParseInt();
				if( entry.Contains( numberKey ) || exit.Contains( numberKey ) )
				{
					GameObject lineGo = (GameObject)lines[ key ];
					CanvasGroup canvasGroup = lineGo.GetComponent<CanvasGroup>();
					canvasGroup.alpha = 0.3f;
				}
			}
		}
		state = true;
		image.color = new Color( 1, 1, 1, 0.35f );
		if( labelText != null )
		{
			labelText.gameObject.SetActive( true );
		}
	}

	public void ShowDescription()
	{
		if( !state )
		{
			return;
		}
		if( labelText != null )
		{
			labelText.gameObject.SetActive( true );
		}
	}

	public void HideDescription()
	{
		if( labelText != null )
		{
			labelText.gameObject.SetActive( false );
		}
	}

	public void PullExitsClose( float buffer, bool recursive = false )
	{
		if( recursive )
		{
			// Walked is static and shared, so it is reset before each full walk.
			Walked = new List<MapLocation>();
			StartCoroutine( PullExitsRecursive( buffer ) );
			return;
		}

		Vector3 newPos;
		newPos = transform.position;
		newPos.y += buffer;
		float col = exits.Count;
		// Starts floor(count/2) gaps to the left. For example, with 3 exits, buffer 10 and the
		// node at (0,0), the exits go to y 10 and x -10, 0, 10; with 4 exits, to x -20, -10, 0,
		// 10.
		newPos.x -= (int)( col / 2 ) * buffer;
		for( int i = 0; i < exits.Count; ++i )
		{
			MapLocation exit = exits[ i ];
			exit.transform.position = newPos;
			newPos.x += buffer;
			if( recursive )
			{
				exit.PullExitsClose( buffer, recursive );
			}
		}
	}

	IEnumerator PullExitsRecursive( float buffer )
	{
		// A node already in Walked does nothing, which ends the recursion on cycles and on shared
		// exits.
		if( !Walked.Contains( this ) )
		{
			Vector3 newPos = transform.position;
			newPos.y += buffer;
			if( exits.Count > 1 )
			{
				// The row shifts one buffer left only when there are several exits, whatever their
				// number.
				newPos.x -= buffer;
			}
			Walked.Add( this );
			foreach( MapLocation exit in exits )
			{
				// Exits already placed keep their position and take no slot, since newPos only
				// advances for placed exits.
				if( Walked.Contains( exit ) )
				{
					continue;
				}
				exit.transform.position = newPos;
				newPos.x += buffer;
			}
			yield return null;
			foreach( MapLocation exit in exits )
			{
				// After one frame, each exit runs the walk on its own MonoBehaviour, so the layout
				// spreads one level per frame.
				exit.StartCoroutine( exit.PullExitsRecursive( buffer ) );
			}
		}
	}
	public void PullExitsCloseRandom( float buffer, bool recursive = false )
	{
		if( recursive )
		{
			Walked = new List<MapLocation>();
			StartCoroutine( PullExitsRandomRecursive( buffer ) );
			return;
		}

		Vector3 newPos;
		newPos = transform.position;
		// Each gap and offset is drawn separately, from buffer up to three times buffer.
		newPos.y += UnityEngine.Random.Range( buffer, buffer * 3 );
		float col = exits.Count;
		newPos.x -= (int)( col / 2 ) * UnityEngine.Random.Range( buffer, buffer * 3 );
		for( int i = 0; i < exits.Count; ++i )
		{
			MapLocation exit = exits[ i ];
			exit.transform.position = newPos;
			newPos.x += UnityEngine.Random.Range( buffer, buffer * 3 );
			if( recursive )
			{
				exit.PullExitsCloseRandom( buffer, recursive );
			}
		}
	}

	IEnumerator PullExitsRandomRecursive( float buffer )
	{
		if( !Walked.Contains( this ) )
		{
			Vector3 newPos = transform.position;
			newPos.y += UnityEngine.Random.Range( buffer, buffer * 3 );
			if( exits.Count > 1 )
			{
				// Several exits shift the row left by a random step times half their count. A
				// single exit is instead moved by up to two buffers either way.
				newPos.x -= UnityEngine.Random.Range( buffer, buffer * 2 ) * ( exits.Count / 2f );
			}
			else
			{
				newPos.x += UnityEngine.Random.Range( -buffer * 2, buffer * 2 );
			}
			

			Walked.Add( this );
			foreach( MapLocation exit in exits )
			{
				if( Walked.Contains( exit ) )
				{
					continue;
				}

				exit.transform.position = newPos;
				newPos.x += UnityEngine.Random.Range( buffer, buffer * 3 );
				// Each placed exit also moves newPos up by a random amount, so the row climbs from
				// left to right.
				newPos.y += UnityEngine.Random.Range( 0, buffer );
			}
			yield return null;
			foreach( MapLocation exit in exits )
			{
				exit.StartCoroutine( exit.PullExitsRandomRecursive( buffer ) );
			}
		}
	}

	/// <summary>
	/// Shared by every MapLocation, and reset each time a recursive pull starts.
	/// </summary>
	public static List<MapLocation> Walked = new List<MapLocation>();
}
