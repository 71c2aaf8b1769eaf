/*
 * Builds and refreshes the character's adventure sheet: a profile name and picture, one stat
 * widget per stat in the inventory layout, and inventory groups spread over two rows. Setup clears
 * everything, reads the character and layout from BBGameController, spawns stat and group objects,
 * and fills a leftover group with item types no other group claims. lateLoad subscribes
 * UpdateDisplay to character, item-use and trade notifications and to the view event.
 * UpdateDisplay calls Setup while setup is false, then refreshes stats and groups and creates
 * groups that have gained items. Both end in UpdateLayout, which rebalances the rows after a short
 * delay and sets the panel drag limits.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Tin;
using Tin.Events;
using TMPro;

public class AdventureSheet : MonoBehaviour
{
    public RectTransform StatParent;
    
    [SerializeField]
    private AdventureSheetStat StatPrefab;
    /// <summary>
    /// Stat widgets spawned by Setup, keyed by the stat config's inventory key; rebuilt on each
    /// Setup and emptied by ClearDisplay.
    /// </summary>
    public Dictionary<string, AdventureSheetStat> Stats;

    /// <summary>
    /// Group widgets keyed by config title, the leftover group included; UpdateDisplay checks this
    /// key so that it does not create a group twice.
    /// </summary>
    public Dictionary<string, AdventureSheetGroup> AllGroups;

    [SerializeField]
    private Tin.Dictionaries.UnityObjectSet _DefaultStats;
    /// <summary>
    /// Group built from the layout's leftover config; it stays null when the layout has none, and
    /// UpdateDisplay then skips the leftover pass.
    /// </summary>
    private AdventureSheetGroup leftovers;

    public AdventureSheetGroup OverflowGroup;

    /// <summary>
    /// Looks in Stats first, then in _DefaultStats, where it takes the AdventureSheetStat component
    /// of the stored GameObject; it returns null when neither has the key. The setter creates Stats
    /// on first use and replaces any entry with the same key.
    /// </summary>
    public AdventureSheetStat this[string s] {
        get {
            if (Stats != null && Stats.ContainsKey(s))
                return Stats[s];
            else if (_DefaultStats != null && _DefaultStats.ContainsKey(s)) {
                return ((_DefaultStats[s] as GameObject).GetComponent<AdventureSheetStat>());
            } else
                return null;
        }
        set {
            if (Stats == null) Stats = new Dictionary<string, AdventureSheetStat>();
            Stats[s] = value;

        }
    }

    public Image ProfilePic;
    public TextMeshProUGUI ProfileName;

    public RectTransform InventoryRowA;
    public RectTransform InventoryRowB;

    [SerializeField]
    private AdventureSheetGroup GroupPrefab;

    [SerializeField]
    private AdventureSheetInventoryObject ObjectPrefab;

    Book targetbook;

    public Draggable InvPanel;
    public TweeningPanel tweener;
    private float maxY = 200;
    Mercury.Book.InventoryLayout _layout;

    /// <summary>
    /// Character read by Setup; UpdateDisplay reads its own local copy from BBGameController
    /// instead.
    /// </summary>
    Character c;
    void Start() {
        BBNotificationServer.instance.registerForLateLoad(gameObject);
    }
    public void lateLoad() {
        // Setup runs 0.2 seconds later through Invoke; a notification that arrives before then
        // still works, because UpdateDisplay calls Setup while setup is false.
        Invoke("Setup",0.2f);
        BBNotificationServer.instance.addObserver(gameObject, "BBCharacterDidUpdate", new System.Action(UpdateDisplay));
        BBNotificationServer.instance.addObserver(gameObject, "BBItemWasUsedNotification", new System.Action(UpdateDisplay));
        BBNotificationServer.instance.addObserver(gameObject, "ItemTraded", new System.Action(UpdateDisplay));

        EventDispatcher.AddEvent(EventFlag.Book.ViewAdventureSheet, new UnityEngine.Events.UnityAction(UpdateDisplay));
    }

    void OnDestroy() {
        // Removes the three observers added in lateLoad, and is skipped when the server instance
        // no longer exists.
        if (BBNotificationServer.instance) {
            BBNotificationServer.instance.removeObserver(gameObject, "BBCharacterDidUpdate");
            BBNotificationServer.instance.removeObserver(gameObject, "BBItemWasUsedNotification");
            BBNotificationServer.instance.removeObserver(gameObject, "ItemTraded");
        }
    }

    /// <summary>
    /// Becomes true only once Setup finds a character; while it is false, UpdateDisplay and
    /// UpdateLayout call Setup again.
    /// </summary>
    public bool setup = false;

    /// <summary>
    /// Adds hit to the stamina stat and clamps the result at zero, so lowering stamina takes a
    /// negative hit: stamina 5 with hit -7 gives -2, which is stored as 0. A stat must resolve
    /// through the indexer under "stamina"; afterwards its value label pulses red and grows for 0.6
    /// seconds.
    /// </summary>
    public void TakeHit(int hit) {
        this["stamina"].stat += hit;
        if (this["stamina"].stat < 0) {
            this["stamina"].stat = 0;
        }

        this["stamina"].Value.ColorPulse(Color.red, 0.6f);
        this["stamina"].Value.SizePulse(Vector3.one * 2.8f, 0.6f);
    }

    public void Setup() {
        // Clearing first destroys the widgets from any earlier Setup, so repeated calls do not
        // duplicate stats or groups.
        ClearDisplay();

        c = BBGameController.instance.character;
        if (c == null) {
            // With no character nothing is built and setup stays false, so a later UpdateDisplay
            // or UpdateLayout tries again.
            return;
        }
        setup = true;
        ProfileName.text = c.name();
        ProfilePic.sprite = c.sprite();


        targetbook = BBGameController.instance.book;
        
        Stats = new Dictionary<string, AdventureSheetStat>();            
        _layout = targetbook.bookData._InventoryLayout;
        // A book with no layout of its own uses the controller's default layout.
        if(_layout == null) {
            _layout = BBGameController.instance.InvLayout;
        }

        foreach(var sc in _layout.Stats) {
            AdventureSheetStat o = Instantiate(StatPrefab);
            o.transform.SetParent(StatParent, true);
            o.transform.localRotation = Quaternion.identity;
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = Vector3.zero;
            o.Setup(sc, c);
            Stats[sc.inventoryKey] = o;

            this._DefaultStats[sc.inventoryKey] = o.gameObject;
        }
                
        // build tab groups
        List<string> allcategories = new List<string>();
        AllGroups = new Dictionary<string, AdventureSheetGroup>();
        foreach(var group in _layout.InventoryGroups) {
            // Every configured category is collected even when its group is not created, so the
            // leftover pass below never claims those types.
            allcategories.AddRange(group.categories);
            var items = c.allItemsOfTypes(group.categories);
            // Only groups that currently hold items get an object; UpdateDisplay creates the
            // others once items appear.
            if(items.Count > 0) {
                CreateGroupObject(group, c);
            }
        }

        if(_layout.LeftoverGroup != null) {
            // Built from its own config first; its categories are then replaced by the leftover
            // types computed below.
            leftovers = CreateGroupObject(_layout.LeftoverGroup, c);

            List<string> leftoverkeys = new List<string>();
            foreach(var key in c.inventory.Keys) {
                BBInventoryItem item = c.inventory[key] as BBInventoryItem;
                if(!leftoverkeys.Contains(item.type) && 
                    !allcategories.Contains(item.type) &&
                    item.type != "hidden") {
                    leftoverkeys.Add(item.type);
                }
            }

            List<string> ignores = new List<string>();
            if(_layout.LeftoverGroup != null && _layout.LeftoverGroup.categories != null) {
                ignores.AddRange(_layout.LeftoverGroup.categories);
            }
            // Types listed in the leftover config itself are dropped as well. Example: with item
            // types weapon, key, note and hidden, a group covering weapon and a leftover config
            // listing note, the leftover group shows only key.
            leftoverkeys.RemoveAll(s => ignores.Contains(s));


            leftovers.SetCategories(leftoverkeys.ToArray());
        }

        UpdateLayout();
    }

    public AdventureSheetGroup CreateGroupObject(Mercury.Book.InventoryLayout.InventoryConfig config, Character c) {
        AdventureSheetGroup o = Instantiate(GroupPrefab);
        // Picks the row with fewer children, with ties going to row A: with 2 children in A and 1
        // in B, the group goes to B. UpdateLayout may later move it to the other row.
        Transform targetRow = (InventoryRowA.childCount <= InventoryRowB.childCount) ? InventoryRowA : InventoryRowB;
        o.transform.SetParent(targetRow);
        o.transform.localRotation = Quaternion.identity;
        o.transform.localScale = Vector3.one;
        // Local transforms are reset after parenting, so the group sits at the row's origin with
        // no inherited rotation or scale.
        o.transform.localPosition = Vector3.zero;
        o.Setup(config, c);

        // A second config with the same title replaces the earlier entry in AllGroups.
        AllGroups[config.configTitle] = o;

        return o;
    }

    /// <summary>
    /// Destroys every stat and group object and empties Stats, _DefaultStats and AllGroups; Unity's
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    public void ClearDisplay() {
        if(Stats != null) {
            foreach (var k in Stats.Keys) {
                Destroy(Stats[k].gameObject);
            }
            Stats.Clear();
        }
        if(_DefaultStats != null) {
            _DefaultStats.Clear();
        }

        if(AllGroups != null) {
            foreach(var k in AllGroups.Keys) {
                Destroy(AllGroups[k].gameObject);
            }
            AllGroups.Clear();
        }

    }

    public void UpdateDisplay() {
        if (!setup) {
            Setup();
        }


        Character c = BBGameController.instance.character;
        ProfileName.text = c.name();
        ProfilePic.sprite = c.sprite();



        // Each stat rereads its item, bonus and max from the character.
        foreach(var key in Stats.Keys) {
            Stats[key].UpdateDisplay();
        }

        
        // update tab limbs
        List<string> allcategories = new List<string>();
        foreach (var group in _layout.InventoryGroups) {
            allcategories.AddRange(group.categories);
            // Groups that already exist are skipped by config title; the rest are created once
            // their categories hold items, as in Setup.
            if (AllGroups.ContainsKey(group.configTitle))
                continue;
            var items = c.allItemsOfTypes(group.categories);
            if (items.Count > 0) {
                CreateGroupObject(group, c);
            }
        }

        // leftovers
        if(leftovers != null) {
            List<string> leftoverkeys = new List<string>();
            foreach (var key in c.inventory.Keys) {
                BBInventoryItem item = c.inventory[key] as BBInventoryItem;
                if (!leftoverkeys.Contains(item.type) &&
                    !allcategories.Contains(item.type) &&
                    item.type != "hidden") {
                    leftoverkeys.Add(item.type);
                }
            }

            List<string> ignores = new List<string>();
            if (_layout.LeftoverGroup != null && _layout.LeftoverGroup.categories != null) {
                ignores.AddRange(_layout.LeftoverGroup.categories);
            }

            // Steps back one index after each removal, so the element that shifted into slot i is
            // checked too; this has the same effect as the RemoveAll in Setup.
            for (int i = 0; i < leftoverkeys.Count; i++) {
                if (ignores.Contains(leftoverkeys[i])) {
                    leftoverkeys.RemoveAt(i);
                    i--;
                    continue;
                }
            }


            leftovers.SetCategories(leftoverkeys.ToArray());
        }
        if(OverflowGroup != null) {
            // Shown only while the layout's overflow config is not empty; it is set up the first
            // time it is shown and refreshed after that.
            if(!_layout.OverflowGroup.IsEmpty()) {
                OverflowGroup.gameObject.SetActive(true);
                if(!OverflowGroup.setup) {
                    OverflowGroup.Setup(_layout.OverflowGroup, c);
                } else {
                    OverflowGroup.UpdateDisplay();
                }

            }
            else {
                OverflowGroup.gameObject.SetActive(false);
            }
        }

        // Each group is reactivated before its refresh because a group's UpdateDisplay only ever
        // hides it; a group hidden while empty reappears once it holds items again.
        foreach (var t in AllGroups.Keys) {
            AllGroups[t].gameObject.SetActive(true);
            AllGroups[t].UpdateDisplay();
        }

        UpdateLayout();
    }

    private void UpdateLayout() {
        if(!setup) {
            Setup();
        }


        // Rebuilding the layout and updating canvases makes the row heights current before they
        // are measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate((InvPanel.transform) as RectTransform);
        Canvas.ForceUpdateCanvases();

        // Balancing runs in a callback delayed by four times the current frame's delta time.
        this.DoAfterSeconds(Time.deltaTime * 4.0f, () => {

            float overlapthreshold = 1.4f;
            float invrowheight1 = Mathf.Abs(InventoryRowA.rect.height);
            float invrowheight2 = Mathf.Abs(InventoryRowB.rect.height);
            // When one row is more than 1.4 times the other's height and has at least one more
            // child, its last child moves over, but only if the shorter row plus that child stays
            // within 1.4 times the taller row. Example: A at 500 and B at 300 gives 500 > 420, and
            // a last child of 150 moves because 450 <= 700. At most one child moves per call.
            if(invrowheight1 > invrowheight2 * overlapthreshold && 
                InventoryRowA.childCount >= InventoryRowB.childCount + 1) {
                RectTransform lastobj1 = InventoryRowA.GetChild(InventoryRowA.childCount - 1) as RectTransform;
                if (invrowheight2 + lastobj1.rect.height <= invrowheight1 * overlapthreshold) {
                    lastobj1.SetParent(InventoryRowB);
                }
            } else if(invrowheight2 > invrowheight1 * overlapthreshold &&
                InventoryRowB.childCount >= InventoryRowA.childCount + 1) {
                RectTransform lastobj2 = InventoryRowB.GetChild(InventoryRowB.childCount - 1) as RectTransform;

                if (invrowheight1 + lastobj2.rect.height <= invrowheight2 * overlapthreshold) {
                    lastobj2.SetParent(InventoryRowA);
                }
            }

            // After any move the layout is rebuilt again, and the panel's portrait and landscape
            // drag limits are set to its new height.
            LayoutRebuilder.ForceRebuildLayoutImmediate((InvPanel.transform) as RectTransform);
            Canvas.ForceUpdateCanvases();
            RectTransform rt = InvPanel.transform as RectTransform;
            InvPanel.portraitMaxY = rt.rect.height;
            InvPanel.landscapeMaxY = rt.rect.height;

            if(OverflowGroup != null) {
                // The overflow group's dragger limits follow its own height in the same way.
                OverflowGroup.GetComponent<UIDragger>().PortraitMax.y = OverflowGroup.GetComponent<RectTransform>().rect.height;
                OverflowGroup.GetComponent<UIDragger>().LandscapeMax.y = OverflowGroup.GetComponent<RectTransform>().rect.height;
            }
        });
    }

    public void ChangePlayerDetails() {
        // dont let them do this while in combat
        if(BBGameController.CurrentScenario == "combat") {
            return;
        }

        OptionsMenu.instance.ShowWindow("player");
    }

}
