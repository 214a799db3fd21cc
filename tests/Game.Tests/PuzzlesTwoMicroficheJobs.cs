using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoMicroficheJobs : EngineTest
{
    MicrofichePuzzle puzzle;
    Microfiche card;
    ItemDeposit deposit;
    TapeComponent tape;
    HoldableObject secretTape;

    static Sprite NewSprite() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

    /// <summary>The library with the microfiche puzzle, a card, the deposit on the TV and a tape to play.</summary>
    void Build(SceneData start)
    {
        Library("Microfiche");
        Typing();
        Add<GameManager>("GameManager", setup: g =>
        {
            g.DebugMode = true;
            g.officeDoor = Add<OfficeDoor>("OfficeDoor", new Vector3(30, 0, 30), setup: d => (d.door, d.joanne) = (Go("Door", new Vector3(30, 0, 30)), Go("Joanne", active: false)));
        });
        secretTape = Prop<HoldableObject>("CassetteSecretTape", new Vector3(5, 0.2f, 5));
        secretTape.gameObject.SetActive(false);
        Tapes(secretTape);
        card = Prop<Microfiche>("Card", new Vector3(0.5f, 1.2f, 1.2f), c => (c.meshRenderer = c.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = new Material("Card"));
        deposit = Add<ItemDeposit>("Deposit", new Vector3(-1.5f, 0.75f, 2.4f), TV.Instance.transform, d =>
        {
            d.clickableObject = d.GetComponent<ClickableObject>();
            d.slots.Add(new ItemDepositSlot { transform = d.transform });
            d.holdableObjects = new List<HoldableObject> { card };
        }, clickable: true, size: 0.15f);
        puzzle = Add<MicrofichePuzzle>("MicrofichePuzzle", setup: m =>
        {
            m.itemDeposit = deposit;
            (m.microficheBurnSprites, m.microficheReaderSprites) = (new List<Sprite> { NewSprite() }, new List<Sprite> { NewSprite() });
            (m.startStatic1TapeEvent, m.startStatic2TapeEvent, m.startStatic3TapeEvent, m.endStaticTapeEvent) = (Ev("Static1"), Ev("Static2"), Ev("Static3"), Ev("EndStatic"));
            (m.endTapeEvent, m.swapSecretTapeEvent, m.unlockSecretTapeEvent) = (Ev("EndTape"), Ev("SwapSecret"), Ev("UnlockSecret"));
            (m.ep2AnswerTapeEvent, m.ep8AnswerTapeEvent) = (Ev("Ep2Answer"), Ev("Ep8Answer"));
            m.StaticMaterial = new Material("Static");
            m.secretTapePosition = Go("SecretSpot", new Vector3(1, 1, 1)).transform;
        });
        tape = Tape("Ep2Tape", new Vector3(-0.5f, 1.2f, 1.2f), start);
        Done();
    }

    [Fact]
    public void CardPlacedOnTheStaticTvBurnsWhenTheTvUnpauses()
    {
        Build(Scene("Ep2"));
        PlayOnTV(tape, true);
        Assert.True(TV.Instance.TVIsPaused);

        Click(card); // no static: the deposit stays off
        Assert.False(deposit.clickableObject.CanClick);
        Click(null, 1.5f);

        puzzle.startStatic1TapeEvent.Run();
        Click(card);
        Assert.True(deposit.clickableObject.CanClick);
        Click(deposit);
        Assert.Equal(card, deposit.slots[0].item);
        Assert.True(card.Clickable.DisableClick);

        Click(TV.Instance.InteractClickable, 0.8f); // zooming back in unpauses the TV
        Assert.False(TV.Instance.TVIsPaused);
        Assert.Equal(puzzle.StaticMaterial, card.meshRenderer.sharedMaterials[0]);
        Assert.True(TV.Instance.StaticOverlay.activeSelf);
        Engine.Run(1f);
        Assert.Equal(puzzle.microficheBurnSprites[0], card.sprite);
        Assert.Equal(puzzle.microficheReaderSprites[0], card.readerSprite);
        Assert.Equal(new List<int> { 1 }, puzzle.clearedStaticIndexes);
        Assert.Null(deposit.slots[0].item);
        Assert.Null(card.transform.parent);
        Assert.False(card.HeldObjRigidbody.isKinematic || card.Clickable.DisableClick);

        puzzle.startStatic1TapeEvent.Run(); // the same segment again: already cleared
        Engine.ClickUI(PlayerCamera.Instance.PauseButton.gameObject);
        Engine.Run(1.5f);
        Click(card);
        Assert.Equal(card, PlayerInputController.Instance.HeldObject);
        Assert.False(deposit.clickableObject.CanClick);
    }

    static SceneData Typed(string name, TapeEvent input, float seconds)
    {
        SceneData s = Scene(name, InteractionMode.Type, seconds);
        (s.InputTapeEvent, s.allowAnyInput, s.TimoutInputPrompt, s.OtherTypingPrompts) = (input, true, new InputPrompt(), new TypingPrompt[0]);
        s.DefaultTypingPrompt = new TypingPrompt { AcceptedWord = "honest", EventsOnInput = new TapeEvent[0] };
        return s;
    }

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
    public void TapeHooksSaveTheFearForceItLaterAndSwapEndingAndSecretScenes()
    {
        Build(null);
        SceneData ep2 = Typed("Ep2Fear", puzzle.ep2AnswerTapeEvent, 1), ep8 = Typed("Ep8Fear", puzzle.ep8AnswerTapeEvent, 1), afraid = Scene("Afraid", seconds: 6);
        tape.StartScene = ep2;
        ep2.DefaultTypingPrompt.NextScene = ep8.DefaultTypingPrompt.NextScene = ep8;
        puzzle.afraidReplacementScenes.Add(new ReplacementSceneInfo { originalScene = ep8, replacementScene = afraid });
        PlayOnTV(tape);
        Answer("snakes", 0.5f);
        Assert.Equal("snakes", Save.GetString(SaveVariables.ScaredOfInput));
        Assert.Equal(ep8, tape.CurrentScene);

        Answer("Honest", 0.5f); // the accepted word: not overridden
        Assert.Empty(tape.replacementScenes);
        Answer("bees", 1f);
        Assert.Equal(afraid, tape.CurrentScene);
        Assert.Equal("snakes", TypingInput.Instance.inputField.text);

        SceneData ep9 = Scene("Ep9"), ending = Scene("Ending"), secret = Scene("Secret");
        puzzle.endReplacementScenes.Add(new ReplacementSceneInfoSets { originalScenes = new List<SceneData> { ep9 }, replacementScene = ending });
        puzzle.secretReplacementScenes.Add(new ReplacementSceneInfoSets { originalScenes = new List<SceneData> { ep2 }, replacementScene = secret });
        puzzle.endTapeEvent.Run();
        Assert.True(Replaces(tape, ep9, ending));
        Assert.True(GameManager.Instance.officeDoor.joanne.activeSelf);

        Save.SetVariable(SaveVariables.SecretTapesUnlocked, 4);
        puzzle.swapSecretTapeEvent.Run();
        Assert.False(Replaces(tape, ep2, secret));
        Save.SetVariable(SaveVariables.SecretTapesUnlocked, 0);
        puzzle.swapSecretTapeEvent.Run();
        Assert.True(Replaces(tape, ep2, secret));

        puzzle.unlockSecretTapeEvent.Run();
        Assert.True(secretTape.gameObject.activeSelf);
        Assert.Equal(new Vector3(1, 1, 1), secretTape.transform.position);
        Assert.Equal((1, 0), (Save.GetInt(SaveVariables.SecretTapesUnlocked), Save.GetInt(SaveVariables.CassetteSecretTapeIndex)));
    }

    static T UI<T>(string name) where T : Component => new GameObject(name, typeof(RectTransform)).AddComponent<T>();

    [Fact]
    public void ReaderTakesACardInItsTrayShowsItAndItsDialsAndTrayMoveTheImage()
    {
        Library();
        card = Prop<Microfiche>("Card", new Vector3(0.6f, 1.2f, 1.2f), c => (c.meshRenderer = c.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = new Material("Card"));
        card.readerSprite = NewSprite();
        var go = Go("Reader", new Vector3(0, 1.2f, 1.5f), active: false);
        var reader = go.AddComponent<MicrofilmReader>();
        DraggableDial Dial(string name, float x) => Add<DraggableDial>(name, new Vector3(x, 1.05f, 1.3f), go.transform, d => (d.clickableObject, d.handle) = (d.GetComponent<ClickableObject>(), d.transform), clickable: true, size: 0.05f);
        reader.InteractClickable = Add<ClickableObject>("Body", new Vector3(0, 1.3f, 1.55f), go.transform);
        (reader.InteractClickableIsVisual, reader.AdditionalInteractClickables) = (true, new ClickableObject[0]);
        reader.CameraZoomTransform = Go("ReaderZoom", new Vector3(0, 1.2f, 0.5f), go.transform).transform;
        (reader.imageContainer, reader.backingImage, reader.image, reader.blurImage) = ((RectTransform)UI<Image>("Container").transform, UI<Image>("Backing"), UI<Image>("Image"), UI<Image>("Blur"));
        reader.blurImage.material = new Material("Blur");
        reader.lightSource = Add<Light>("Light");
        (reader.zoomDial, reader.focusDial, reader.rotateDial) = (Dial("Zoom", -0.15f), Dial("Focus", 0), Dial("Rotate", 0.15f));
        reader.tray = Add<DraggableSlide>("Tray", new Vector3(0.3f, 1.05f, 1.3f), go.transform, t => (t.clickableObject, t.handle, t.sensitivity, t.allowPerpendicularDirection) = (t.GetComponent<ClickableObject>(), Go("Plate", parent: t.transform).transform, 0.001f, true), clickable: true, size: 0.05f);
        reader.trayInsertClickable = Add<ClickableObject>("TrayInsert", new Vector3(0.3f, 1.2f, 1.3f), go.transform);
        reader.trayInsertClickable.GetComponent<BoxCollider>().size = Vector3.one * 0.08f;
        (reader.trayInsertedPosition, reader.trayEjectedPosition, reader.microficheTrayPosition) = (Go("Inserted", new Vector3(0.3f, 1.05f, 1.3f), go.transform).transform, Go("Ejected", new Vector3(0.3f, 1.05f, 1.2f), go.transform).transform, Go("CardSpot", new Vector3(0.3f, 0.9f, 1.5f), go.transform).transform);
        go.SetActive(true);
        Done();

        Click(reader.trayInsertClickable);
        Assert.True(reader.trayIsOpen);
        Click(card);
        Click(reader.trayInsertClickable);
        Assert.False(reader.trayIsOpen);
        Assert.Equal(reader.microficheTrayPosition, card.transform.parent);
        Assert.Equal(card.readerSprite, reader.image.sprite);
        Assert.True(reader.lightSource.gameObject.activeSelf);

        Click(reader.InteractClickable, 1f);
        Assert.Equal(reader, PlayerInputController.Instance.CurrentInteractable);
        void Turn(Component handle, float dx, float dy)
        {
            Press(handle);
            Engine.MoveMouse(dx, dy);
            Engine.Run(0.1f);
            Release();
        }
        Turn(reader.zoomDial, 200, 0);
        Assert.True(reader.backingImage.rectTransform.localScale.x > 1.1f);
        Assert.True(reader.blurImage.material.GetFloat("_Size") > 0);
        Turn(reader.rotateDial, 200, 0);
        Assert.NotEqual(Quaternion.identity, reader.imageContainer.localRotation);
        Turn(reader.tray, 0, -100);
        Assert.True(reader.backingImage.rectTransform.localPosition.y != 0);

        Engine.ClickUI(PlayerCamera.Instance.BackButton.gameObject);
        Engine.Run(1f);
        Click(reader.trayInsertClickable);
        Assert.Null(reader.image.sprite);
        Click(reader.trayInsertClickable);
        Assert.Equal(card, PlayerInputController.Instance.HeldObject);
        Assert.False(reader.lightSource.gameObject.activeSelf);
    }
}
