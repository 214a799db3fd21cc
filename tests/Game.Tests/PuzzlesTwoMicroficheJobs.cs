/*
 * Tests the microfiche puzzle and the microfilm reader. Build sets up a card, a deposit on the TV
 * that takes only that card, a puzzle with one burn sprite and one reader sprite, and an episode 2
 * tape. The tests then drive static segments, typed answers and the puzzle's tape events through
 * the TV. The reader test builds its own reader with three dials and a tray, and checks that the
 * card moves into and back out of it.
 */
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;
using static PuzzlesTwoScene;
using static TalmeRa.Dorvodor.SecondGame.SaveVariables;

public class PuzzlesTwoMicroficheJobs : EngineTest
{
    MicrofichePuzzle puzzle;
    Microfiche card;
    ItemDeposit deposit;
    TapeComponent tape;
    HoldableObject secretTape;

    /// <summary>
    /// Each call creates a new 4x4 sprite, so the sprite checks compare distinct objects.
    /// </summary>
    static Sprite NewSprite() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

    /// <summary>
    /// The card gets its own mesh renderer with a Card material, which the static replaces later.
    /// </summary>
    static Microfiche Card() => Prop<Microfiche>("Card", V(0.5, 1.2, 1.2), c => (c.meshRenderer = c.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = Mat("Card"));

    /// <summary>The microfiche puzzle, a card, the deposit on the TV and a tape to play.</summary>
    void Build()
    {
        Library("Microfiche");
        Typing();
        Add<GameManager>(setup: g => (g.DebugMode, g.officeDoor) = (true, Add<OfficeDoor>(setup: d => (d.door, d.joanne) = (Go("Door", V(30, 0, 30)), Go("Joanne", active: false)))));
        Tapes(secretTape = Prop("CassetteSecretTape", V(5, 0.2, 5), active: false));
        card = Card();
        // The deposit has one slot at its own transform and lists only the card.
        deposit = Add<ItemDeposit>("Deposit", V(-1.5, 0.75, 2.4), TV.Instance.transform, d =>
        {
            (d.clickableObject, d.holdableObjects) = (d.GetComponent<ClickableObject>(), new List<HoldableObject> { card });
            d.slots.Add(new ItemDepositSlot { transform = d.transform });
        }, clickable: true, size: 0.15f);
        puzzle = Add<MicrofichePuzzle>(setup: m =>
        {
            (m.itemDeposit, m.StaticMaterial, m.secretTapePosition) = (deposit, Mat("Static"), Spot("SecretSpot", V(1, 1, 1)));
            (m.microficheBurnSprites, m.microficheReaderSprites) = (new List<Sprite> { NewSprite() }, new List<Sprite> { NewSprite() });
            Events(m);
        });
        tape = Tape("Ep2Tape", V(-0.5, 1.2, 1.2), Scene("Ep2"));
        Done();
    }

    [Fact]
    public void CardOnStaticTvBurnsOnUnpause()
    {
        Build();
        PlayOnTV(tape, true);

        Click(card); // no static: the deposit stays off
        False(deposit.clickableObject.CanClick);
        Click(null, 1.5f);

        // Once static segment 1 starts, holding the card makes the deposit clickable.
        puzzle.startStatic1TapeEvent.Run();
        Click(card);
        True(deposit.clickableObject.CanClick);
        Click(deposit);
        True(deposit.slots[0].item == card && card.Clickable.DisableClick);

        Click(TV.Instance.InteractClickable, 0.8f); // zooming back in unpauses the TV
        True(!TV.Instance.TVIsPaused && TV.Instance.StaticOverlay.activeSelf);
        Equal(puzzle.StaticMaterial, card.meshRenderer.sharedMaterials[0]);
        // A second in the static burns the card: it takes the burn and reader sprites, segment 1
        // is listed as cleared, and the card leaves the deposit with physics and clicks restored.
        Engine.Run(1f);
        Equal((puzzle.microficheBurnSprites[0], puzzle.microficheReaderSprites[0]), (card.sprite, card.readerSprite));
        Equal(new List<int> { 1 }, puzzle.clearedStaticIndexes);
        True(deposit.slots[0].item == null && card.transform.parent == null);
        False(card.HeldObjRigidbody.isKinematic || card.Clickable.DisableClick);

        puzzle.startStatic1TapeEvent.Run(); // the same segment again: already cleared
        UI(Pause, 1.5f);
        Click(card);
        True(Held == card && !deposit.clickableObject.CanClick);
    }

    static SceneData Typed(string name, TapeEvent input, float seconds)
    {
        // A typed scene that allows any input and accepts "honest". Its input event is the puzzle
        // hook under test.
        SceneData s = Scene(name, InteractionMode.Type, seconds);
        (s.InputTapeEvent, s.allowAnyInput, s.TimoutInputPrompt, s.OtherTypingPrompts) = (input, true, new InputPrompt(), new TypingPrompt[0]);
        s.DefaultTypingPrompt = new TypingPrompt { AcceptedWord = "honest", EventsOnInput = new TapeEvent[0] };
        return s;
    }

    /// <summary>
    /// Types the word, presses and releases Return one frame apart, then waits.
    /// </summary>
    static void Answer(string word, float wait)
    {
        Engine.Type(word);
        Engine.Frame();
        Engine.PressKey(KeyCode.Return);
        Engine.Frame();
        Engine.ReleaseKey(KeyCode.Return);
        Engine.Run(wait);
    }

    [Fact]
    public void TapeHooksSaveFearForceItAndSwapScenes()
    {
        Build();
        SceneData ep2 = Typed("Ep2Fear", puzzle.ep2AnswerTapeEvent, 1), ep8 = Typed("Ep8Fear", puzzle.ep8AnswerTapeEvent, 1), afraid = Scene("Afraid", seconds: 6);
        tape.StartScene = ep2;
        // Both typed scenes lead to ep8, so answers stay on ep8 until the afraid replacement
        // applies.
        ep2.DefaultTypingPrompt.NextScene = ep8.DefaultTypingPrompt.NextScene = ep8;
        puzzle.afraidReplacementScenes.Add(new ReplacementSceneInfo { originalScene = ep8, replacementScene = afraid });
        PlayOnTV(tape);
        Answer("snakes", 0.5f);
        // The first answer is saved as the fear, and the tape moves to ep8.
        Equal(("snakes", ep8), (Save.GetString(ScaredOfInput), tape.CurrentScene));

        // "Honest" is accepted against "honest", so the match ignores case here.
        Answer("Honest", 0.5f); // the accepted word: not overridden
        Empty(tape.replacementScenes);
        // A second fear in ep8 switches to the afraid scene, and the input field shows the saved
        // "snakes" in place of "bees".
        Answer("bees", 1f);
        Equal((afraid, "snakes"), (tape.CurrentScene, TypingInput.Instance.inputField.text));

        SceneData ep9 = Scene("Ep9"), ending = Scene("Ending"), secret = Scene("Secret");
        ReplacementSceneInfoSets Set(SceneData from, SceneData to) => new() { originalScenes = new List<SceneData> { from }, replacementScene = to };
        (puzzle.endReplacementScenes, puzzle.secretReplacementScenes) = (new() { Set(ep9, ending) }, new() { Set(ep2, secret) });
        puzzle.endTapeEvent.Run();
        True(Replaces(tape, ep9, ending) && GameManager.Instance.officeDoor.joanne.activeSelf);

        // With 4 secret tapes unlocked the secret swap is not applied, and with 0 it is.
        Save.SetVariable(SecretTapesUnlocked, 4);
        puzzle.swapSecretTapeEvent.Run();
        False(Replaces(tape, ep2, secret));
        Save.SetVariable(SecretTapesUnlocked, 0);
        puzzle.swapSecretTapeEvent.Run();
        True(Replaces(tape, ep2, secret));

        // Unlocking puts the secret tape at the secret spot (1, 1, 1) and saves index 0.
        puzzle.unlockSecretTapeEvent.Run();
        True(On(secretTape) && secretTape.transform.position == V(1, 1, 1));
        Equal(0, Save.GetInt(CassetteSecretTapeIndex));
    }

    /// <summary>
    /// Adds UI component T to a new object that has a RectTransform.
    /// </summary>
    static T Rect<T>(string name) where T : Component => new GameObject(name, typeof(RectTransform)).AddComponent<T>();

    [Fact]
    public void ReaderShowsTrayCardAndDialsMoveImage()
    {
        Library();
        card = Card();
        card.readerSprite = NewSprite();
        GameObject go = Go("Reader", V(0, 1.2, 1.5), active: false);
        var reader = go.AddComponent<MicrofilmReader>();
        DraggableDial Dial(string name, float x) => Add<DraggableDial>(name, V(x, 1.05, 1.3), go.transform, d => (d.clickableObject, d.handle) = (d.GetComponent<ClickableObject>(), d.transform), clickable: true, size: 0.05f);
        (reader.InteractClickable, reader.InteractClickableIsVisual, reader.AdditionalInteractClickables) = (Add<ClickableObject>("Body", V(0, 1.3, 1.55), go.transform), true, new ClickableObject[0]);
        reader.CameraZoomTransform = Spot("ReaderZoom", V(0, 1.2, 0.5), go.transform);
        (reader.imageContainer, reader.backingImage, reader.image, reader.blurImage) = ((RectTransform)Rect<Image>("Container").transform, Rect<Image>("Backing"), Rect<Image>("Image"), Rect<Image>("Blur"));
        (reader.blurImage.material, reader.lightSource) = (Mat("Blur"), Add<Light>());
        (reader.zoomDial, reader.focusDial, reader.rotateDial) = (Dial("Zoom", -0.15f), Dial("Focus", 0), Dial("Rotate", 0.15f));
        // The tray moves at a sensitivity of 0.001 on both axes and is limited to an offset of
        // 0.05 on each.
        reader.tray = Add<DraggableSlide>("Tray", V(0.3, 1.05, 1.3), go.transform, t => (t.clickableObject, t.handle, t.sensitivity, t.allowPerpendicularDirection, t.limitOffset, t.maxOffset) = (t.GetComponent<ClickableObject>(), Spot("Plate", parent: t.transform), 0.001f, true, true, new Vector2(0.05f, 0.05f)), clickable: true, size: 0.05f);
        reader.trayInsertClickable = Add<ClickableObject>("TrayInsert", V(0.3, 1.2, 1.3), go.transform, size: 0.08f);
        (reader.trayInsertedPosition, reader.trayEjectedPosition, reader.microficheTrayPosition) = (Spot("Inserted", V(0.3, 1.05, 1.3), go.transform), Spot("Ejected", V(0.3, 1.05, 1.2), go.transform), Spot("CardSpot", V(0.3, 0.9, 1.5), go.transform));
        go.SetActive(true);
        Done();

        Click(reader.trayInsertClickable); // opens the tray
        Click(card);
        // Closing the tray while holding the card inserts it, lights the reader and shows the
        // card's reader sprite.
        Click(reader.trayInsertClickable);
        True(!reader.trayIsOpen && On(reader.lightSource));
        Equal((reader.microficheTrayPosition, card.readerSprite), (card.transform.parent, reader.image.sprite));

        Click(reader.InteractClickable, 1f);
        Equal(reader, Zoomed);
        // Presses a handle, moves the mouse, runs 0.1 seconds and releases.
        void Turn(Component handle, float dx, float dy)
        {
            Press(handle);
            Engine.MoveMouse(dx, dy);
            Engine.Run(0.1f);
            Release();
        }
        // The zoom dial scales the backing image past 1.1 and turns on the blur.
        Turn(reader.zoomDial, 200, 0);
        True(reader.backingImage.rectTransform.localScale.x > 1.1f && reader.blurImage.material.GetFloat("_Size") > 0);
        Turn(reader.rotateDial, 200, 0);
        NotEqual(Quaternion.identity, reader.imageContainer.localRotation);
        // Moving the tray down shifts the image vertically.
        Turn(reader.tray, 0, -100);
        True(reader.backingImage.rectTransform.localPosition.y != 0);
        Press(reader.tray);
        // A 200 upward move clamps the handle at the 0.05 limit within one frame, here -0.05 on y.
        Engine.MoveMouse(0, 200);
        Engine.Frame();
        Equal(-0.05f, reader.tray.handle.localPosition.y, 4); // one step stops at the far limit
        Release();

        // After leaving the zoom, the first tray click opens the tray and clears the image, and
        // the second puts the card back in hand and turns the light off.
        UI(Back, 1);
        Click(reader.trayInsertClickable);
        Null(reader.image.sprite);
        Click(reader.trayInsertClickable);
        True(Held == card && !On(reader.lightSource));
    }
}
