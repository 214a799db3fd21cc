using System.Linq;
using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;
using static AtticScene;

public class AtticEndingJobs : EngineTest
{
    /// <summary>The attic with the ending manager, its props and clips (0.1 s each, on one rig), puzzles, credits and the loop's scene loader; the player walks.</summary>
    static EndingManager Attic()
    {
        Engine.Reset();
        Engine.RegisterScene("Title", () => { });
        Engine.RegisterScene("Attic", () => { });
        Common(null);
        foreach (string global in new[] { "storm", "attic", "credit speed" }) FMODUnity.RuntimeManager.StudioSystem.setParameterByName(global, 1);
        Player.GetComponent<CharacterController>().enabled = true;
        TV tv = Tv();
        Add<PuzzleManager>("Puzzles", setup: p => p.Puzzles = new Puzzle[0]);
        Add<GameManager>("Game", setup: g => g.DebugMode = true);
        Add<SceneLoadManager>("Loader", setup: l => (l.LoadingText, l.AutoSaveText, l.AutoSaveWarning, l.LoadDelay) = (Add<TextMeshProUGUI>("Loading"), Add<TextMeshProUGUI>("AutoSave"), new GameObject("Warning"), 0.1f));
        Add<CreditsMenu>("Credits", setup: c => (c.CreditsRectTransform, c.CreditsDelay) = ((RectTransform)new GameObject("Roll", typeof(RectTransform)).transform, 0.1f));
        var rig = Add<AnimationEventHandler>("Rig", setup: h => h.Brick = Holdable<Brick>("Brick", new Vector3(0, -3, 0)));
        GameObject Go(string n, bool on = true) { var g = new GameObject(n); g.SetActive(on); return g; }
        EndingManager e = Add<EndingManager>("Endings", setup: m =>
        {
            (m.MainTVRef, m.TVRef, m.Puzzles, m.AtticProps, m.Trapdoor, m.LeaveNote, m.MeatMan) = (tv, tv, Go("PuzzleProps"), Go("AtticProps"), Go("Trapdoor"), Go("Note", false), Go("MeatMan", false));
            (m.TrapdoorMoonlight, m.MainLight, m.DeskLight) = (Add<Light>("Moon"), Add<Light>("Main"), Add<Light>("Desk"));
            (m.MonsterRenderer, m.LightMesh, m.LightOutParticle, m.TrapdoorWhiteout) = (Add<SkinnedMeshRenderer>("Monster"), Add<MeshRenderer>("Bulb"), Go("Sparks", false), Go("Whiteout", false));
            m.MonsterRenderer.enabled = false;
            m.PlayerEndingTrigger = Add<PlayerTrigger>("Exit", new Vector3(0, -0.5f, 1.5f), t => t.GetComponent<Collider>().isTrigger = true);
            (m.TrappedEndCameraTransform, m.Meats, m.TurnOffVideo, m.EndingTime) = (Point("Butcher", Vector3.zero), new[] { Add<SwingingMeat>("Meat", setup: s => { s.gameObject.AddComponent<SkinnedMeshRenderer>(); s.enabled = false; }) }, Video("TurnOff"), 0.1f);
            (m.TVFreakoutVideo, m.BrokenTV, m.ExplosionParticle, m.CameraLerpToDirTime) = (Video("Freakout"), Go("BrokenTV", false), Add<ParticleSystem>("Boom"), 0.1f);
            (m.WindowVideoPlayers, m.RainToSunVideo, m.MysteryFigure, m.MysteryRimLight) = (new[] { Add<VideoPlayer>("Window") }, new VideoClip("RainToSun", 5), Go("Figure", false), Go("RimLight", false));
            m.TVSmashClickable = Clickable("Smash", new Vector3(0, -0.5f, 2));
            m.TVSmashClickable.gameObject.SetActive(false);
            foreach (var f in typeof(EndingManager).GetFields())
                f.SetValue(m, f.FieldType == typeof(AnimationClip) ? Clip(f.Name, 0.1f) : f.FieldType == typeof(TapeEvent) ? Event(f.Name) : f.GetValue(m));
            m.TVFreakoutPlayerAnim.events = new[] { new AnimationEvent { functionName = "PutBrickInHand", time = 0.05f } };
            Animate(rig.gameObject, typeof(EndingManager).GetFields().Select(f => f.GetValue(m)).OfType<AnimationClip>().ToArray());
        });
        Managers();
        return e;
    }

    /// <summary>The tape in the TV plays a scene that starts the ending.</summary>
    static void Play(TapeEvent ending) => TV.Instance.CurrentTape.PlayScene(Scene(ending.name, ending));

    static void Walk() { Engine.PressKey(KeyCode.W); Engine.Run(0.5f); Engine.ReleaseKey(KeyCode.W); }

    [Fact]
    public void EachEndingIsSavedAwardedAndLoopsBack()
    {
        EndingManager e = Attic();
        Save.SetVariable(SaveVariables.SecretTapesUnlocked, 5);
        Play(e.CreditsEndingEvent);
        Engine.Run(0.5f);
        Assert.True(Save.GetBool(SaveVariables.SunEndingObtained));
        Assert.True(e.TVSmashClickable.gameObject.activeSelf);
        Assert.IsType<Brick>(Player.HeldObject);
        Click(e.TVSmashClickable);
        Engine.Run(1.5f);
        Assert.True(e.BrokenTV.activeSelf);
        Assert.Same(e.TVRef.MainTVMesh.transform, Object.FindObjectOfType<Brick>(true).transform.parent);
        Assert.True(Achieved("SUN_END_ACHIEVEMENT_1_16") && Achieved("TRUE_END_ACHIEVEMENT_1_17"));
        Assert.True(Save.GetBool(SaveVariables.TrueEndingObtained));
        Engine.Run(3f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Play(e.TrappedEndingEvent);
        Engine.Run(0.2f);
        Assert.True(Save.GetBool(SaveVariables.TrappedEndingObtained));
        Assert.True(e.MeatMan.activeSelf && e.Meats[0].enabled);
        Walk();
        Engine.Run(5f);
        Assert.Same(e.TrappedEndCameraTransform, PlayerCamera.Instance.Cam.transform.parent);
        Assert.True(Achieved("MEAT_END_ACHIEVEMENT_1_14"));
        Engine.Run(3f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Play(e.MonsterEndingEvent);
        Engine.Run(0.5f);
        Assert.True(Save.GetBool(SaveVariables.MonsterEndingObtained) && e.MonsterRenderer.enabled);
        Assert.True(Achieved("MONSTER_END_ACHIEVEMENT_1_13"));
        Engine.Run(0.5f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Play(e.EmptyAtticEndingEvent);
        Engine.Run(0.1f);
        Assert.True(Save.GetBool(SaveVariables.EmptyEndingObtained));
        Assert.Empty(Object.FindObjectsOfType<HoldableObject>());
        Walk();
        Engine.Run(3f);
        Assert.True(Achieved("EMPTY_END_ACHIEVEMENT_1_15"));
        Engine.Run(1f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Save.CurrentPuzzle = "Episode 5 - SeeNSay";
        Play(e.DemoEndingEvent);
        Engine.Run(3f);
        Assert.Equal("", Save.CurrentPuzzle);
        Assert.Equal("Attic", Engine.ActiveScene);
    }
}
