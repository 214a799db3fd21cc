using System.Collections.Generic;
using Steamworks.Data;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoMonkeyJobs : EngineTest
{
    WiseMonkeys monkeys;
    TapeComponent tape;
    SceneData intro;
    HoldableObject secretTape;

    /// <summary>The library with the TV playing the monkeys tape, the radio, lamp, three statues and the wooly toy.</summary>
    void Build()
    {
        Library("Monkeys");
        secretTape = Prop<HoldableObject>("PatienceTape", new Vector3(5, 0.2f, 5));
        secretTape.gameObject.SetActive(false);
        Tapes(secretTape);
        MonkeyStatue Statue(string name, float x) => Add<MonkeyStatue>(name, new Vector3(x, 1.2f, 1.5f), setup: m =>
        {
            (m.clickable, m.onTriggerClip, m.onFailClip) = (m.GetComponent<ClickableObject>(), Clip(name + "Yes"), Clip(name + "No"));
            (m.onCorrectSfx, m.onIncorrectSfx) = (Sfx("event:/monkey/right"), Sfx("event:/monkey/wrong", 300));
            Animator(m.gameObject, m.onTriggerClip, m.onFailClip);
        }, clickable: true, size: 0.15f);
        monkeys = Add<WiseMonkeys>("WiseMonkeys", setup: w =>
        {
            TapeEvent[] e = new TapeEvent[13];
            for (int i = 0; i < e.Length; i++) e[i] = Ev("Monkeys" + i);
            (w.startEpisodeEvent, w.endEpisodeEvent, w.hearEnableEvent, w.smellEnableEvent, w.seeEnableEvent, w.hearDisableEvent, w.smellDisableEvent) = (e[0], e[1], e[2], e[3], e[4], e[5], e[6]);
            (w.seeDisableEvent, w.hearPrepareEvent, w.smellPrepareEvent, w.seePrepareEvent, w.incrementFailTapeEvent, w.resetFailTapeEvent) = (e[7], e[8], e[9], e[10], e[11], e[12]);
            w.radio = Add<Radio>("Radio", new Vector3(-0.6f, 1.2f, 1.5f), setup: r => r.volumeText = Add<TextMeshPro>("Volume"), clickable: true, size: 0.15f);
            w.lamp = Add<Lamp>("Lamp", new Vector3(0.6f, 1.2f, 1.5f), setup: l =>
            {
                (l.clickable, l.light, l.lampLight, l.turnOn, l.turnOff) = (l.GetComponent<ClickableObject>(), l.gameObject.AddComponent<Light>(), Add<Light>("LampLight"), Clip("LampOn"), Clip("LampOff"));
                l.lampModel = Add<MeshRenderer>("Bulb").gameObject;
                Animator(l.gameObject, l.turnOn, l.turnOff);
            }, clickable: true, size: 0.15f);
            (w.hearMonkey, w.speakMonkey, w.seeMonkey) = (Statue("Hear", -0.2f), Statue("Speak", 0), Statue("See", 0.2f));
            w.woolyToy = Prop<WoolyToy>("WoolyToy", new Vector3(1, 0.2f, 3), t => (t.animator, t.itemInHands) = (t.gameObject.AddComponent<Animator>(), Prop<HoldableObject>("WoolyTape", new Vector3(1, 0.4f, 3))));
            w.tapeClickable = Add<ClickableObject>("MonkeyTape", new Vector3(-1, 1.2f, 1));
            (w.stackedMonkeys, w.originalPoster, w.secretPoster) = (Go("Stacked", new Vector3(0, 1, 4), active: false), Go("Poster"), Go("SecretPoster", active: false));
            intro = Scene("MonkeysIntro");
            (w.seeSceneData, w.firstSceneReplacement) = (Scene("See"), new ReplacementSceneInfo { originalScene = Scene("Ep5"), replacementScene = Scene("Ep5First") });
            w.hearSceneDatas = new List<WiseMonkeys.InputOutputSceneData> { new() { inputScene = intro, outputScene = Scene("Hear") } };
            w.failReplacementScenes.Add(new ReplacementSceneInfo { originalScene = intro, replacementScene = Scene("Patience") });
            w.secretTapePosition = Go("SecretSpot", new Vector3(2, 1, 2)).transform;
            (w.cutscene, w.radioSfx) = (Cutscene("event:/monkeys/done"), Sfx("event:/monkeys/radio"));
        });
        tape = Tape("MonkeysTape", Vector3.zero, intro);
        Done();
        InsertTape(tape);
    }

    [Fact]
    public void ArmedRadioLampAndStatuesPlayTheirScenesAndTheRewardComesAtTheEpisodeEnd()
    {
        Build();
        monkeys.startEpisodeEvent.Run();
        Assert.True(Replaces(tape, monkeys.firstSceneReplacement.originalScene, monkeys.firstSceneReplacement.replacementScene));
        Assert.True(monkeys.secretPoster.activeSelf && !monkeys.originalPoster.activeSelf);

        monkeys.hearEnableEvent.Run();
        for (int i = 0; i < 5; i++)
            Click(monkeys.radio);
        Assert.Equal("Volume: IIIIIIIIII", monkeys.radio.volumeText.text);
        Assert.Equal(monkeys.hearSceneDatas[0].outputScene, tape.CurrentScene);

        monkeys.seeEnableEvent.Run();
        Click(monkeys.lamp);
        Assert.True(monkeys.lamp.isOn);
        Assert.Equal(monkeys.seeSceneData, tape.CurrentScene);

        Click(monkeys.hearMonkey); // not armed yet
        Assert.True(Playing("event:/monkey/wrong"));
        Assert.True(monkeys.hearMonkey.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("HearNo"));
        Assert.False(monkeys.hearMonkey.success);
        Engine.Run(0.3f);

        monkeys.hearPrepareEvent.Run();
        monkeys.smellPrepareEvent.Run();
        monkeys.seePrepareEvent.Run();
        foreach (MonkeyStatue m in new[] { monkeys.hearMonkey, monkeys.speakMonkey, monkeys.seeMonkey })
            Click(m);
        Assert.True(Playing("event:/monkey/right"));
        Assert.True(monkeys.seeMonkey.success && !monkeys.seeMonkey.clickable.CanClick);
        Assert.True(Playing("event:/monkeys/done") && Playing("event:/monkeys/radio"));

        monkeys.endEpisodeEvent.Run();
        Assert.True(monkeys.originalPoster.activeSelf && !monkeys.secretPoster.activeSelf);
        Assert.False(monkeys.woolyToy.itemInHands.gameObject.activeSelf);
        Assert.True(new Achievement("MONKEYS_ACHIEVEMENT_1_5").State);
        foreach (var v in new[] { SaveVariables.DisableWoolyTape, SaveVariables.TVCentered, SaveVariables.BrokenPiggyBank })
            Assert.True(Save.GetBool(v));
        Assert.True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("Monkeys"));
        Assert.False(monkeys.hearMonkey.gameObject.activeSelf);
        Assert.Equal(new Vector3(-5, 1, 0), monkeys.stackedMonkeys.transform.position);

        Engine.Run(0.5f);
        Click(monkeys.tapeClickable);
        Assert.Equal(TV.Instance.centerPosition.position, TV.Instance.transform.position);
        Assert.False(monkeys.lamp.gameObject.activeSelf);
    }

    [Fact]
    public void ThirdFailInARowOnTheIntroSwapsTheSceneAndGivesThePatienceTape()
    {
        Build();
        monkeys.incrementFailTapeEvent.Run();
        monkeys.incrementFailTapeEvent.Run();
        monkeys.resetFailTapeEvent.Run();
        monkeys.incrementFailTapeEvent.Run();
        monkeys.incrementFailTapeEvent.Run();
        Assert.False(secretTape.gameObject.activeSelf);

        monkeys.incrementFailTapeEvent.Run();
        Engine.Frame();
        Assert.Equal(monkeys.failReplacementScenes[0].replacementScene, tape.CurrentScene);
        Assert.True(secretTape.gameObject.activeSelf);
        Assert.Equal(new Vector3(2, 1, 2), secretTape.transform.position);
        Assert.Equal(0, Save.GetInt(SaveVariables.PatienceSecretTapeIndex));
        Assert.True(new Achievement("PATIENCE_SECRET_ACHIEVEMENT_1_15").State);
        Assert.True(monkeys.originalPoster.activeSelf);
    }
}
