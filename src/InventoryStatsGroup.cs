/*
 * Instantiates one stat widget per StatConfig into the vertical container and refreshes them all
 * together on UpdateDisplay.
 */
using UnityEngine;
using System.Collections.Generic;
using NotificationCenter = Tin.NotificationCenter;
using Tin;
using DG.Tweening;
using Tin.Editor.Tick;

public class InventoryStatsGroup : MonoBehaviour {

    public RectTransform verticalContainer;
    public GameObject horizontalContainerPrefab;
    public int horizontalMax = 2; //max number of stats per horizontal container

    List<Transform> horizontalContainers = new List<Transform>();
    
    List<InventoryStat> stats = new List<InventoryStat>();

    public void Setup(StatConfig[] statConfigs)
    {
        // Each call appends, so running Setup again adds another full set of stats.
        foreach (var config in statConfigs)
        {
            AddNewStat(config);
        }
    }

    private void AddNewStat(StatConfig statConfig)
    {
        var statObject = Instantiate(statConfig.prefab, verticalContainer);
        var stat = statObject.GetComponent<InventoryStat>();

        stat.Setup(statConfig);

        // Each new stat moves to the top, so configs A, B, C end up ordered C, B, A.
        stat.transform.SetAsFirstSibling();

        stats.Add(stat);
    }

    public void UpdateDisplay()
    {
        foreach (var stat in stats)
        {
            stat.UpdateDisplay();
        }
    }
}
