using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoPropJobs : EngineTest, System.IDisposable
{
    void System.IDisposable.Dispose() { Dump(); base.Dispose(); }

    [Fact]
    public void OpenedTerrariumGivesItsTrainPieceToEmptyHands()
    {
        Library();
        var book = Prop<HoldableObject>("Book", new Vector3(-0.6f, 1.2f, 1.5f));
        var terrarium = Add<Terrarium>("Terrarium", new Vector3(0, 1.2f, 1.5f), setup: t =>
        {
            t.clickable = Add<ClickableObject>("TerrariumInside", new Vector3(0, 1.2f, 1.5f));
            t.clickable.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
            t.trainPiece = Prop<HoldableObject>("TrainPiece", new Vector3(0, 1.2f, 1.6f));
            t.lid = Go("Lid", new Vector3(0, 1.5f, 1.5f));
            t.frog = Go("TerrariumFrog");
            t.openLidPosition = Go("LidOpen", new Vector3(0.5f, 1.6f, 1.5f)).transform;
        });
        Done();
        Assert.False(terrarium.clickable.CanClick);

        terrarium.Open(false); // as GameManager restores it from the save
        Assert.Equal(new Vector3(0.5f, 1.6f, 1.5f), terrarium.lid.transform.position);
        Assert.False(terrarium.frog.activeSelf);
        Assert.False(Save.GetBool(SaveVariables.TerrariumOpened));
        Assert.True(terrarium.clickable.CanClick);

        Click(book);
        Assert.False(terrarium.clickable.CanClick);
        Click(terrarium.clickable, 1.5f); // not clickable: the release drops the book instead
        Assert.Null(PlayerInputController.Instance.HeldObject);

        Click(terrarium.clickable);
        Assert.Equal(terrarium.trainPiece, PlayerInputController.Instance.HeldObject);
        Assert.False(terrarium.clickable.CanClick);
    }
}
