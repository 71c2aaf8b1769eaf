/*
 * Asset that lists the cloud configuration of each available book.
 */
using UnityEngine;

[CreateAssetMenu]
public class BookManager : ScriptableObject
{
    public CloudConfig[] bookConfigs;
}
