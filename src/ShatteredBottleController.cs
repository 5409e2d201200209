/*
 * Keeps the pieces of a broken bottle ready for reuse. In the editor, OnValidate collects the
 * child mesh renderers and records their local positions. Each disable restores those positions,
 * clears the rotations and shows a random subset of the shards.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShatteredBottleController : MonoBehaviour {

    [SerializeField]
    List<MeshRenderer> shards = new List<MeshRenderer>();
    [SerializeField]
    List<Vector3> shardsStartPositions = new List<Vector3>();

    public void ResetPositions() {
        int j = 0;
        foreach(var shard in shards) {
            // Each shard is shown with 50 percent chance, so about half show on the next use.
            shard.gameObject.SetActive(Random.value > 0.5f);
            shard.transform.localPosition = shardsStartPositions[j];
            shard.transform.localRotation = Quaternion.identity;
            j++;
        }
    }

    private void OnValidate() {
        shards.Clear();
        shards.AddRange(GetComponentsInChildren<MeshRenderer>());
        shardsStartPositions.Clear();
        foreach(var shard in shards) {
            shardsStartPositions.Add(shard.transform.localPosition);
        }
    }


    private void OnEnable() {
    }
    private void OnDisable() {
        ResetPositions();
    }

    internal void SetMaterial(Material newMat) {
        foreach(var shard in shards) {
            // Assigning .material gives each renderer its own material instance.
            shard.material = newMat;
        }
    }
}
