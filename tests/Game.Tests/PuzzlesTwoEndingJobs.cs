/*
 * Covers the late sequences: the treasure hunt toy puzzle, the typing overflow that leads into the
 * credits, and the demo monster with its teaser tape. Hunt builds the hunt scene, plays the
 * episode 7 tape and runs the puzzle's activation event, so both hunt tests start with the monster
 * clickable. The other two tests build their own scenes from a title scene. Three tests end by
 * checking that the game has returned to the Title scene.
 */
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Xunit.Assert;
using static PuzzlesTwoScene;
using static TalmeRa.Dorvodor.SecondGame.SaveVariables;

public class PuzzlesTwoEndingJobs : EngineTest
{
    TreasureHuntPuzzle hunt;

    void Hunt()
    {
        Library("TreasureHunt");
        TitleScene();
        // Debug mode is on, and the office door has an inactive broken door that the good ending
        // shows.
        Add<GameManager>(setup: g => (g.DebugMode, g.officeDoor) = (true, Add<OfficeDoor>(setup: d => (d.door, d.brokenDoor) = (Go("Door"), Go("BrokenDoor", active: false)))));
        hunt = Add<TreasureHuntPuzzle>("TreasureHunt", setup: t =>
        {
            Events(t);
            (t.clickable, t.tape, t.monstermanda) = (Add<ClickableObject>("Monster", V(0, 1.2, 1.5)), Go("HuntTape", active: false), Go("Monstermanda", active: false));
            (t.woolyToy, t.cowToy) = (Prop("Wooly", V(-0.3, 1.2, 1.2)), Prop("Cow", V(0.5, 1.2, 1.2)));
            t.applicableToys = new List<HoldableObject> { t.woolyToy, t.cowToy };
            t.playerPosition = Spot("PlayerSpot", V(0.2, 5, 0.1));
            // One spot serves as the audio source and as all three sockets.
            t.audioSource = t.cameraSocket = t.toySocket = t.cowSocket = Spot("Socket", V(0, 1.5, 2));
            t.animator = Animator(t.monstermanda, t.TVCrawlClip = Clip("Crawl"), t.idleClip = Clip("Idle"), t.goodEndClip = Clip("Good"), t.badEndClip = Clip("Bad"));
            (t.crawlSfx, t.rightToySfx, t.wrongToySfx) = (Sfx("hunt/crawl"), Sfx("hunt/right"), Sfx("hunt/wrong"));
        });
        var tape = Tape("Ep7Tape", V(0.3, 1.2, 1), Scene("Ep7"));
        Done();
        PlayOnTV(tape, true);
        // Activation shows the monster, plays the crawl sound and moves the player to the spot's x
        // and z. The y of 5 is not checked.
        hunt.activeOnTapeEvent.Run();
        Vector3 at = PlayerInputController.Instance.transform.position;
        True(hunt.monstermanda.activeSelf && Playing("hunt/crawl") && new Vector2(at.x, at.z) == new Vector2(0.2f, 0.1f));
        // The monster clickable is on after 0.7 seconds.
        Engine.Run(0.7f);
        True(On(hunt.clickable));
    }

    [Fact]
    public void WoolyToyToMonsterOpensDoor()
    {
        Hunt();
        // While a book is held, the monster cannot be clicked.
        Click(Prop("Book", V(0, 1.2, 1.1)));
        False(hunt.clickable.CanClick);
        Click(hunt.clickable); // not a toy: ignored, the book is dropped
        True(On(hunt.clickable));

        Click(hunt.woolyToy);
        // Holding a listed toy makes the monster clickable.
        True(hunt.clickable.CanClick);
        // Two seconds covers the good ending before its results are checked.
        Click(hunt.clickable, 2f);
        Equal(hunt.toySocket, hunt.woolyToy.transform.parent);
        True(Playing("hunt/right") && hunt.tape.activeSelf && Achieved("PUPPET_ACHIEVEMENT_1_7"));
        True(Flag(DoorOpened) && Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("TreasureHunt"));
        True(GameManager.Instance.officeDoor.brokenDoor.activeSelf && !hunt.monstermanda.activeSelf);
    }

    [Fact]
    public void OtherToyIsToyEndingAndLoops()
    {
        Hunt();
        // Sets a current puzzle so the toy ending can be seen clearing it to an empty string.
        Save.CurrentPuzzle = "TreasureHunt";
        Click(hunt.cowToy);
        Click(hunt.clickable);
        True(Playing("hunt/wrong"));
        Engine.Run(0.6f);
        True(Achieved("TOY_ENDING_ACHIEVEMENT_1_10") && Flag(ToyEndingObtained) && Save.CurrentPuzzle == "");
        // The flag is written to save.sav under DataPath as a name with the value "True".
        Contains("\"ToyEndingObtained\",\"value\":\"True\"", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        // Half a second more loads Title, so the toy ending loops back to the start.
        Engine.Run(0.5f);
        Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void TypingOverflowsThenCreditsLoopToTitle()
    {
        Library();
        TitleScene();
        Add<GameManager>(setup: g => g.DebugMode = true);
        TypingInput typing = Typing();
        // The credits rect is 100 high and scrolls at speed 1000 after a 0.1 second delay.
        var credits = Add<CreditsMenu>("Credits", setup: c => (c.CreditsRectTransform, c.CreditsDelay, c.CreditsSpeed) = (new GameObject("CreditsText", typeof(RectTransform)).transform as RectTransform, 0.1f, 1000));
        credits.CreditsRectTransform.sizeDelta = new Vector2(0, 100);
        var overflow = Add<Overflow>(setup: o =>
        {
            Events(o);
            (o.TypeInput, o.OverflowText, o.TVRenderer, o.TVReflectionMat, o.OverflowTypeTime) = (typing, Add<TextMeshProUGUI>("OverflowText"), TV.Instance.MainTVMesh, Mat("Reflection"), 0.01f);
        });
        // The last scene takes typed input with "goodbye" as its accepted word.
        SceneData last = Scene("Last", InteractionMode.Type, 1);
        (last.DefaultTypingPrompt, last.OtherTypingPrompts) = (new TypingPrompt { AcceptedWord = "goodbye" }, new TypingPrompt[0]);
        var tape = Tape("LastTape", V(0.3, 1.2, 1), last);
        Done();
        PlayOnTV(tape);
        // After the overflow's waiting event, "abc" is typed and 1.5 seconds pass with a type time
        // of 0.01 seconds. The input field ends at 25 characters and the overflow text at 39, and
        // then both are hidden.
        overflow.WaitingForEvent.Run();
        Engine.Type("abc");
        Engine.Run(1.5f);
        Equal((25, 39), (typing.inputField.text.Length, overflow.OverflowText.text.Length));
        False(typing.inputField.enabled || On(typing.InputText) || On(typing.PlaceholderLines) || On(overflow.OverflowText));
        // The TV mesh's second shared material now equals the reflection material.
        True(Logged("Running TapeEvent: EventOnOverflowEnd") && overflow.TVReflectionMat == TV.Instance.MainTVMesh.sharedMaterials[1]);

        // After 1.7 seconds the credits are on and pausing is blocked. Half a second more reaches
        // Title.
        Engine.Run(1.7f);
        True(On(credits) && !MenuManager.Instance.CanPause);
        Engine.Run(0.5f);
        Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void DemoMonsterGivesTapeAndTeaserZooms()
    {
        Library();
        TitleScene();
        var light = Add<Light>("Lamp", setup: l => l.intensity = 2);
        var monster = Add<ClickableObject>("Monster", V(0, 1.2, 2.5));
        var enter = Clip("MonsterEnter");
        // The enter clip fires TriggerEvent with "enableTape" at 0.1 seconds. The test expects the
        // teaser tape to be on once the clip has played.
        enter.events = new[] { new AnimationEvent { functionName = "TriggerEvent", stringParameter = "enableTape", time = 0.1f } };
        var demo = Add<DemoManager>(setup: d =>
        {
            (d.monsterClickable, d.monsterAnimator, d.animationEventHandler) = (monster, Animator(monster.gameObject, enter), monster.gameObject.AddComponent<AnimationEventHandler>());
            d.teaserTape = Prop("TeaserTape", V(0, 1.2, 2.3), parent: monster.transform);
            (d.boundingColliders, d.throwPosition, d.breakCeilingAnimationDuration) = (Go("Bounds"), Spot("Throw"), 0.5f);
            d.startMonsterTrigger = Add<PlayerTrigger>("MonsterTrigger", V(0, 1, 1.5), setup: t => t.GetComponent<Collider>().isTrigger = true);
            Events(d);
            (d.ventEventEmitter, d.ventCover) = (Add<FMODUnity.StudioEventEmitter>("VentSound"), Add<Rigidbody>("VentCover", V(0, 3, 2)));
            (d.zoomDelay, d.zoomInDuration, d.postZoomDelay, d.burstThroughFmodEvent, d.retractFmodEvent) = (0.1f, 0.5f, 0.1f, Sfx("demo/burst"), Sfx("demo/retract"));
        });
        Done();
        demo.endPuzzleTapeEvent.Run();
        // Holding W for 0.1 seconds comes before the checks that the monster trigger fired: the
        // burst sound, the enter bool, the trigger switched off and the vent cover no longer
        // kinematic.
        Engine.PressKey(KeyCode.W);
        Engine.Run(0.1f);
        Engine.ReleaseKey(KeyCode.W);
        True(Playing("demo/burst") && demo.monsterAnimator.GetBool("enter"));
        False(On(demo.startMonsterTrigger) || demo.ventCover.isKinematic);
        demo.monsterAnimator.Play("MonsterEnter"); // as the controller does on "enter"
        Engine.Run(0.6f);
        True(On(demo.teaserTape));

        // Pressing the monster puts the teaser tape in hand.
        Press(monster);
        Equal(demo.teaserTape, Held);
        Release(); // the same click's release, over the now unclickable monster
        Equal(demo.teaserTape, Held);
        True(Playing("demo/retract") && demo.monsterAnimator.GetBool("exit"));

        demo.startTeaserTapeEvent.Run();
        Engine.Run(1f);
        (bool zoom, Title.doDemoZoom) = (Title.doDemoZoom, false); // static: reset for other tests
        // The teaser sets the demo zoom flag and turns the lamp down to 0.
        True(zoom && light.intensity == 0);
        Engine.Run(1.1f);
        Equal("Title", Engine.ActiveScene);
    }
}
