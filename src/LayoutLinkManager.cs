using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools story-link buttons: reuses inactive ones, creates new ones from the prefab when none are
/// free, and scales them to the font size.
/// </summary>
public class LayoutLinkManager : MonoBehaviour
{

  public static LayoutLinkManager instance = null;  // Create an interface

  public BBGameController gameController;
  public GameObject arrowButtonPrefab;			// prefab for creating new arrow buttons
  public BBMasterLayout linkDelegate;				// Attach the script handling arrow button clicks
  public Canvas mainCanvas;							// We need to know the canvas to create button images on

  // All the known link instances we've produced. Could clean this as we go if we can
  // leverage scene changes. 
  private Dictionary<object, StoryLinkAction> links = new Dictionary<object, StoryLinkAction>();
  private List<StoryLinkAction> unusedButtons = new List<StoryLinkAction>();

  List<StoryLinkAction> inUseButtons = new List<StoryLinkAction>();

  public float linkScaleFactor = 1;

  List<StoryLink> linksInOrder = new List<StoryLink>();

  // *** Weird font size garbage for Altered State that affects how we scale images on screen.
  float minFontSize;
  float maxFontSize;
  float minButtonScale;
  float maxButtonScale;

  int buttonCount;

  private void Awake()
  {
    instance = this;
  }

  private void OnDestroy()
  {
    instance = null;
  }

  public void Start()
  {
    gameController = BBGameController.instance;
  }

  public void RefreshLinks()
  {
    foreach (var link in links.Keys)
    {
      var button = links[link];
      if (button == null) continue;
      RefreshLink(button);
    }
  }


  // Clears the current batch of link button assignments.
  public void ClearLinks()
  {
    // Effective the same as removing the link from the manager, except we make it inactive. 

    foreach (var kv in links)
    {
      StoryLinkAction linkAction = kv.Value;
      // Moved far off screen as well as deactivated, so a pooled button never shows at its old
      // spot.
      linkAction.gameObject.transform.position = Vector3.down * 10000;
      linkAction.gameObject.SetActive(false);
      if (!unusedButtons.Contains(linkAction))
      {
        unusedButtons.Add(linkAction);
      }
    }

    links.Clear();
    linksInOrder.Clear();
  }

  StoryLinkAction NextAvailableButton()
  {
    if (unusedButtons.Count > 0)
    {
      StoryLinkAction nextButton = unusedButtons[0];
      unusedButtons.RemoveAt(0);
      return nextButton;
    }

    // Create a new one from scratch!
    var newLink = GameObject.Instantiate(arrowButtonPrefab, mainCanvas.transform);
    return newLink.GetComponent<StoryLinkAction>();
  }

  // Optimized hack to avoid GetFloat lookups each time
  public float ScaleForButton()
  {
    // A zero minimum font size marks the config values as not yet loaded; if the config minimum is
    // itself zero they are reloaded on every call.
    if (minFontSize == 0)
    {
      minFontSize = ConfigManager.instance.floatForKey("minFontSize");
      maxFontSize = ConfigManager.instance.floatForKey("maxFontSize");
      minButtonScale = ConfigManager.instance.floatForKey("minButtonScale");
      maxButtonScale = ConfigManager.instance.floatForKey("maxButtonScale");
    }

    int size = Tin.Data.Get<int>("Font Size", 10, false);
    float normalizedRange = maxFontSize - minFontSize;
    float normalizedValue = size - minFontSize;

    // Lerp clamps, so font sizes outside the configured range give the min or max scale; e.g.
    // range 10 to 20, scales 1 to 2, size 15 gives 1.5 before linkScaleFactor. Equal min and max
    // font sizes divide by zero.
    return Mathf.Lerp(minButtonScale, maxButtonScale, normalizedValue / normalizedRange) * linkScaleFactor;
  }

  public StoryLinkAction ButtonForStorylink(StoryLink link)
  {
    link.UpdateStateForCharacter(gameController.character);

    // A link that already has a button gets the same one back.
    if (links.ContainsKey(link))
    {
      if (links[link] != null)
      {
        return links[link];
      }
    }

    // A section laid out again gets the buttons its links had, so a roll still pending on one
    // finishes its own link.
    StoryLinkAction linkAction = unusedButtons.Find(b => b.storyLink == link);
    if (linkAction != null) unusedButtons.Remove(linkAction);
    else linkAction = NextAvailableButton();


    links[link] = linkAction;
    linksInOrder.Add(link);

    linkAction.linkDelegate = linkDelegate;
    linkAction.storyLink = link;
    linkAction.SetActiveState(!link.IsBlock());
    // Ids come from a counter that is never reset, so they stay unique across clears.
    linkAction.id = buttonCount.ToString();
    linkAction.ScaleButton(ScaleForButton());
    linkAction.SetSprite(link);

    inUseButtons.Add(linkAction);

    buttonCount++;

    // The button is returned inactive; the caller is responsible for showing it.
    linkAction.gameObject.SetActive(false);
    return linkAction;
  }

  public void ReturnStoryLink(StoryLinkAction button)
  {
    links.Remove(button.storyLink);
    inUseButtons.Remove(button);


    if (!unusedButtons.Contains(button))
    {
      unusedButtons.Add(button);
    }

    // Detached from its parent so it is not destroyed or laid out along with it.
    button.transform.SetParent(null, true);
    button.transform.position = Vector2.down * 1000;
    button.gameObject.SetActive(false);
  }

  public void RefreshLink(StoryLinkAction button)
  {
    StoryLinkAction storyLinkAction = button.gameObject.GetComponent<StoryLinkAction>();
    storyLinkAction.storyLink.UpdateStateForCharacter(gameController.character);


    if (storyLinkAction.storyLink.IsBlock())
    { //Name it for autoplay's sake
      // The object name marks blocked versus active links for autoplay lookups.
      storyLinkAction.gameObject.name = "Autoplay_blockedLink";
    }
    else
    {
      storyLinkAction.gameObject.name = "Autoplay_activeLink";
    }

    button.SendMessage("setChildrenAlpha", 1.0f, SendMessageOptions.DontRequireReceiver);
    storyLinkAction.ScaleButton(ScaleForButton());

    storyLinkAction.SetSprite(storyLinkAction.storyLink);
  }
}
