using System.Collections.Generic;
using Steamworks.Data;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoTrainJobs : EngineTest
{
    static readonly List<TrainPiecePath> Straight = new() { new TrainPiecePath { pointA = new Vector2(-1, 0), pointB = new Vector2(1, 0) } };

    static T Piece<T>(string name, Vector3 pos, TrainPieceType type, Transform parent = null) where T : HoldableObject => Prop<T>(name, pos, h =>
    {
        h.GetComponent<BoxCollider>().size = Vector3.one * 0.08f;
        if (h is TrainPiece p)
            (p.type, p.paths, p.gridSize, p.heightOffset, p.occupiedSpaces, p.ClickableLayerMask) = (type, Straight, 0.3f, 0.1f, new List<Vector2>(), LayerMask.GetMask("Default"));
    }, parent);

    [Fact]
    public void EngineRunsTheLaidTrackAndTheRightStationsGiveTheTape()
    {
        Library("TrainSet");
        Add<BoxCollider>("Table", new Vector3(0, 0.45f, 1.8f)).size = new Vector3(2, 0.9f, 1.6f);
        var prefabs = Go("Prefabs", active: false).transform; // stand for prefab assets
        var cell = Add<GridPoint>("Cell", parent: prefabs, setup: g => (g.clickable, g.meshRenderer, g.pieces) = (g.GetComponent<ClickableObject>(), g.gameObject.AddComponent<MeshRenderer>(), new List<TrainPiece>()), clickable: true);
        cell.GetComponent<BoxCollider>().size = new Vector3(0.28f, 0.1f, 0.28f);
        cell.meshRenderer.sharedMaterial = new Material("Cell");
        var start = Piece<TrainPiece>("Start", Vector3.zero, TrainPieceType.Start, prefabs);
        var end = Piece<TrainPiece>("End", Vector3.zero, TrainPieceType.EndStation, prefabs);
        end.ejectTapeClip = Clip("EjectTape");
        Animator(end.gameObject, end.ejectTapeClip);
        end.tapeHolderTransform = Go("TapeHolder", parent: end.transform).transform;
        var ghost = Add<MeshRenderer>("Ghost", parent: prefabs);
        var tape = Prop<HoldableObject>("TrainTape", new Vector3(3, 0.2f, 3));
        tape.gameObject.SetActive(false);
        var set = Add<TrainSet>("TrainSet", new Vector3(0, 1, 1.5f), setup: t =>
        {
            (t.requiredStationCount, t.gridSize, t.gridSpacing, t.pointPrefab, t.gridContainer, t.tape) = (1, new Vector2(3, 1), 0.3f, cell, t.transform, tape);
            (t.canInteractIndicator = t.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = new Material("Indicator");
            t.prefabs = new List<PiecePrefabs> { new() { type = TrainPieceType.Start, prefab = start.gameObject }, new() { type = TrainPieceType.EndStation, prefab = end.gameObject } };
            t.saveData = new TrainSetSaveData();
            t.saveData.points.Add(new GridPointSaveData { position = new Vector2(0, 0), pieces = { new PieceSaveData { type = TrainPieceType.Start } } });
            t.saveData.points.Add(new GridPointSaveData { position = new Vector2(2, 0), pieces = { new PieceSaveData { type = TrainPieceType.EndStation } } });
        });
        var engine = Piece<TrainEngine>("Engine", new Vector3(-0.5f, 1.2f, 1.2f), 0);
        (engine.distancePerSecond, engine.requiredStationOrder) = (2, new List<TrainPieceType> { TrainPieceType.Paris });
        (engine.crashSfx, engine.incorrectEndSfx, engine.correctEndSfx) = (Sfx("event:/train/crash"), Sfx("event:/train/wrong"), Sfx("event:/train/right"));
        var paris = Piece<TrainPiece>("Paris", new Vector3(0.4f, 1.2f, 1.1f), TrainPieceType.Paris);
        var london = Piece<TrainPiece>("London", new Vector3(0.6f, 1.2f, 1.1f), TrainPieceType.London);
        (paris.ghostPrefab, london.ghostPrefab) = (ghost.gameObject, ghost.gameObject);
        Done();
        GridPoint startCell = set.GetPoint(new Vector2(0, 0)), middle = set.GetPoint(new Vector2(1, 0));

        Click(engine);
        Click(startCell.clickable, 1.5f); // nothing past the start: the engine falls off
        Assert.True(Playing("event:/train/crash"));
        Assert.True(set.interactable);

        Click(london);
        Aim(middle.gameObject);
        Engine.Frame();
        Assert.Equal(middle.transform.position, GameObject.Find("Ghost(Clone)").transform.position);
        for (int i = 0; i < 2; i++)
        {
            Engine.PressMouse(1);
            Engine.Frame();
            Engine.ReleaseMouse(1);
            Engine.Run(0.2f);
        }
        Assert.Equal(180, london.rotation);
        Click(middle.clickable);
        Assert.Equal(new[] { london }, middle.pieces.ToArray());

        Click(engine);
        Click(startCell.clickable, 2f); // a wrong station
        Assert.True(Playing("event:/train/wrong"));
        Assert.False(engine.HeldObjRigidbody.isKinematic);
        Assert.True(set.interactable);

        Click(middle.clickable);
        Assert.Equal(london, PlayerInputController.Instance.HeldObject);
        Assert.Empty(middle.pieces);
        Click(startCell.clickable); // refused: the piece is dropped instead
        Assert.Single(startCell.pieces);
        Assert.Null(PlayerInputController.Instance.HeldObject);

        Click(paris);
        Click(middle.clickable);
        Click(engine);
        Click(startCell.clickable, 2f);
        Assert.True(Playing("event:/train/right"));
        Assert.True(new Achievement("TRAIN_ACHIEVEMENT_1_2").State);
        Assert.True(Save.GetBool(SaveVariables.LockTrainSetForPlaythrough) && Save.GetBool(SaveVariables.CompletedTrainSet));
        Assert.True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("TrainSet"));
        Assert.Equal((0, 1), (Save.CurrentPuzzleSolvedTapeIndex, Save.PreviousPuzzleSolvedTapeIndex));
        Assert.True(tape.gameObject.activeSelf);
        Assert.Null(tape.transform.parent);
        Assert.False(tape.HeldObjRigidbody.isKinematic);
    }
}
