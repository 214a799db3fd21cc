using System.Collections.Generic;
using Steamworks.Data;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoEndingJobs : EngineTest
{
    TreasureHuntPuzzle hunt;

    void Hunt()
    {
        Library("TreasureHunt");
        TitleScene();
        Add<GameManager>("GameManager", setup: g => (g.DebugMode, g.officeDoor) = (true, Add<OfficeDoor>("OfficeDoor", setup: d => (d.door, d.brokenDoor) = (Go("Door"), Go("BrokenDoor", active: false)))));
        hunt = Add<TreasureHuntPuzzle>("TreasureHunt", setup: t =>
        {
            (t.activeOnTapeEvent, t.clickable, t.tape, t.monstermanda) = (Ev("MonsterOut"), Add<ClickableObject>("Monster", new Vector3(0, 1.2f, 1.5f)), Go("HuntTape", active: false), Go("Monstermanda", active: false));
            (t.woolyToy, t.cowToy) = (Prop<HoldableObject>("Wooly", new Vector3(-0.3f, 1.2f, 1.2f)), Prop<HoldableObject>("Cow", new Vector3(0.5f, 1.2f, 1.2f)));
            t.applicableToys = new List<HoldableObject> { t.woolyToy, t.cowToy };
            t.playerPosition = Go("PlayerSpot", new Vector3(0.2f, 5, 0.1f)).transform;
            t.audioSource = t.cameraSocket = t.toySocket = t.cowSocket = Go("Socket", new Vector3(0, 1.5f, 2)).transform;
            (t.TVCrawlClip, t.idleClip, t.goodEndClip, t.badEndClip) = (Clip("Crawl"), Clip("Idle"), Clip("GoodEnd"), Clip("BadEnd"));
            t.animator = Animator(t.monstermanda, t.TVCrawlClip, t.idleClip, t.goodEndClip, t.badEndClip);
            (t.crawlSfx, t.rightToySfx, t.wrongToySfx) = (Sfx("event:/hunt/crawl"), Sfx("event:/hunt/right"), Sfx("event:/hunt/wrong"));
        });
        var tape = Tape("Ep7Tape", new Vector3(0.3f, 1.2f, 1f), Scene("Ep7"));
        Done();
        PlayOnTV(tape, true);
        hunt.activeOnTapeEvent.Run();
        Assert.True(hunt.monstermanda.activeSelf && Playing("event:/hunt/crawl"));
        Assert.Equal(new Vector3(0.2f, 0.1f), new Vector3(PlayerInputController.Instance.transform.position.x, PlayerInputController.Instance.transform.position.z));
        Engine.Run(0.7f);
        Assert.True(hunt.clickable.gameObject.activeSelf);
    }

    [Fact]
    public void WoolyToyGivenToTheMonsterOpensTheDoor()
    {
        Hunt();
        Click(Prop<HoldableObject>("Book", new Vector3(0, 1.2f, 1.1f)));
        Assert.False(hunt.clickable.CanClick);
        Click(hunt.clickable); // not a toy: ignored, the book is dropped
        Assert.True(hunt.clickable.gameObject.activeSelf);

        Click(hunt.woolyToy);
        Assert.True(hunt.clickable.CanClick);
        Click(hunt.clickable, 2f);
        Assert.Equal(hunt.toySocket, hunt.woolyToy.transform.parent);
        Assert.True(Playing("event:/hunt/right"));
        Assert.True(hunt.tape.activeSelf);
        Assert.True(new Achievement("PUPPET_ACHIEVEMENT_1_7").State);
        Assert.True(Save.GetBool(SaveVariables.DoorOpened) && Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("TreasureHunt"));
        Assert.True(GameManager.Instance.officeDoor.brokenDoor.activeSelf);
        Assert.False(hunt.monstermanda.activeSelf);
    }

    [Fact]
    public void AnotherToyGivenToTheMonsterIsTheToyEndingAndLoopsToTheTitle()
    {
        Hunt();
        Save.CurrentPuzzle = "TreasureHunt";
        Click(hunt.cowToy);
        Click(hunt.clickable);
        Assert.True(Playing("event:/hunt/wrong"));
        Engine.Run(0.6f);
        Assert.True(new Achievement("TOY_ENDING_ACHIEVEMENT_1_10").State);
        Assert.True(Save.GetBool(SaveVariables.ToyEndingObtained));
        Assert.Equal("", Save.CurrentPuzzle);
        Assert.Contains("\"ToyEndingObtained\",\"value\":\"True\"", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        Engine.Run(0.5f);
        Assert.Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void TypingDuringTheOverflowTapeOverflowsThenTheCreditsRollAndLoopToTheTitle()
    {
        Library();
        TitleScene();
        Add<GameManager>("GameManager", setup: g => g.DebugMode = true);
        TypingInput typing = Typing();
        var credits = Add<CreditsMenu>("Credits", setup: c => (c.CreditsRectTransform, c.CreditsDelay, c.CreditsSpeed) = (new GameObject("CreditsText", typeof(RectTransform)).transform as RectTransform, 0.1f, 1000));
        credits.CreditsRectTransform.sizeDelta = new Vector2(0, 100);
        var overflow = Add<Overflow>("Overflow", setup: o => (o.WaitingForEvent, o.TypeInput, o.OverflowText, o.EventOnOverflowEnd, o.TVRenderer, o.TVReflectionMat, o.OverflowTypeTime) =
            (Ev("Overflow"), typing, Add<TextMeshProUGUI>("OverflowText"), Ev("OverflowEnd"), TV.Instance.MainTVMesh, new Material("Reflection"), 0.01f));
        SceneData last = Scene("Last", InteractionMode.Type, 1);
        (last.DefaultTypingPrompt, last.OtherTypingPrompts) = (new TypingPrompt { AcceptedWord = "goodbye" }, new TypingPrompt[0]);
        var tape = Tape("LastTape", new Vector3(0.3f, 1.2f, 1f), last);
        Done();
        PlayOnTV(tape);
        overflow.WaitingForEvent.Run();
        Engine.Type("abc");
        Engine.Run(1.5f);
        Assert.Equal(25, typing.inputField.text.Length);
        Assert.Equal(39, overflow.OverflowText.text.Length);
        Assert.False(typing.inputField.enabled || typing.InputText.gameObject.activeSelf || typing.PlaceholderLines.gameObject.activeSelf || overflow.OverflowText.gameObject.activeSelf);
        Assert.True(Logged("Running TapeEvent: OverflowEnd"));
        Assert.Equal(overflow.TVReflectionMat, TV.Instance.MainTVMesh.sharedMaterials[1]);

        Engine.Run(1.7f);
        Assert.True(credits.gameObject.activeSelf);
        Assert.False(MenuManager.Instance.CanPause);
        Engine.Run(0.5f);
        Assert.Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void DemoMonsterGivesItsTapeAndTheTeaserZoomsToTheTitle()
    {
        Library();
        Engine.RegisterScene("Title", () => Go("TitleScreen"));
        var light = Add<Light>("Lamp");
        light.intensity = 2;
        var monster = Add<ClickableObject>("Monster", new Vector3(0, 1.2f, 2.5f));
        var enter = Clip("MonsterEnter");
        enter.events = new[] { new AnimationEvent { functionName = "TriggerEvent", stringParameter = "enableTape", time = 0.1f } };
        var demo = Add<DemoManager>("DemoManager", setup: d =>
        {
            (d.monsterClickable, d.monsterAnimator, d.animationEventHandler) = (monster, Animator(monster.gameObject, enter), monster.gameObject.AddComponent<AnimationEventHandler>());
            d.teaserTape = Prop<HoldableObject>("TeaserTape", new Vector3(0, 1.2f, 2.3f), parent: monster.transform);
            (d.boundingColliders, d.throwPosition, d.breakCeilingAnimationDuration) = (Go("Bounds"), Go("Throw").transform, 0.5f);
            d.startMonsterTrigger = Add<PlayerTrigger>("MonsterTrigger", new Vector3(0, 1, 1.5f), setup: t => t.GetComponent<Collider>().isTrigger = true);
            (d.startTeaserTapeEvent, d.endPuzzleTapeEvent) = (Ev("StartTeaser"), Ev("EndPuzzle"));
            (d.ventEventEmitter, d.ventCover) = (Add<FMODUnity.StudioEventEmitter>("VentSound"), Add<Rigidbody>("VentCover", new Vector3(0, 3, 2)));
            (d.zoomDelay, d.zoomInDuration, d.postZoomDelay, d.burstThroughFmodEvent, d.retractFmodEvent) = (0.1f, 0.5f, 0.1f, Sfx("event:/demo/burst"), Sfx("event:/demo/retract"));
        });
        Done();
        Assert.False(demo.startMonsterTrigger.gameObject.activeSelf);
        demo.endPuzzleTapeEvent.Run();
        Engine.PressKey(KeyCode.W);
        Engine.Run(0.1f);
        Engine.ReleaseKey(KeyCode.W);
        Assert.True(Playing("event:/demo/burst"));
        Assert.False(demo.startMonsterTrigger.gameObject.activeSelf || demo.ventCover.isKinematic);
        Assert.True(demo.monsterAnimator.GetBool("enter"));
        demo.monsterAnimator.Play("MonsterEnter"); // the controller's move on the trigger
        Engine.Run(0.6f);
        Assert.True(demo.teaserTape.gameObject.activeSelf);

        Press(monster);
        Assert.Equal(demo.teaserTape, PlayerInputController.Instance.HeldObject);
        Release(); // over the monster, now unclickable: the tape is dropped again
        Assert.True(Playing("event:/demo/retract"));
        Assert.True(demo.monsterAnimator.GetBool("exit"));

        demo.startTeaserTapeEvent.Run();
        Engine.Run(1f);
        bool zoom = Title.doDemoZoom;
        Title.doDemoZoom = false;
        Assert.True(zoom);
        Assert.Equal(0, light.intensity);
        Engine.Run(1.1f);
        Assert.Equal("Title", Engine.ActiveScene);
    }
}
