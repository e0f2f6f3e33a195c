/*
 * Sets up the batsman's stroke data when the scene starts, waits four frames, and then reads and
 * writes the triangulation data, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatsmanStrokeTriangulation : MonoBehaviour {
    public Batsman Batsman;

    private void Start()
    {
        StartCoroutine(InitialiseCoroutine());
    }

    IEnumerator InitialiseCoroutine()
    {
        Batsman.InitialiseBattingStrokeData();
        // The Start coroutine yields four times, so the read and write steps run four frames after
        // InitialiseBattingStrokeData.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        Batsman.ReadTriangulationData();
        Batsman.WriteTriangulationData();
    }
}
