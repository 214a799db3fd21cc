/*
 * Drives each attic ending from start to finish, rebuilding the attic before each one. Attic
 * resets the engine, builds the scene through the AtticScene helpers and fills every EndingManager
 * field by reflection. Play hands an ending's event to the TV tape as a scene start. The test then
 * runs engine time and checks save flags, achievements and the scene the loader switched to. Each
 * ending gets a fresh attic because the one before it has already loaded another scene.
 */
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
    // The attic with the ending manager, its props and clips (0.1 s each, on one rig), puzzles, credits and the loop's scene loader; the player walks.
    static EndingManager Attic()
    {
        // Resetting here lets the test call Attic again after an ending has loaded Title. Both
        // scene names are registered with empty builders so the loader can switch to either.
        Engine.Reset();
        Engine.RegisterScene("Title", () => { });
        Engine.RegisterScene("Attic", () => { });
        // Null leaves the save's current puzzle as it is, because Common only writes the puzzle
        // when one is given.
        Common(null);
        foreach (string global in new[] { "storm", "attic", "credit speed" }) FMODUnity.RuntimeManager.StudioSystem.setParameterByName(global, 1);
        // Common builds the player with its controller disabled; enabling it lets Walk move the
        // player in the trapped and empty endings.
        Player.GetComponent<CharacterController>().enabled = true;
        TV tv = Tv();
        Add<PuzzleManager>("Puzzles", setup: p => p.Puzzles = new Puzzle[0]);
        Add<GameManager>("Game", setup: g => g.DebugMode = true);
        Add<SceneLoadManager>("Loader", setup: l => (l.LoadingText, l.AutoSaveText, l.AutoSaveWarning, l.LoadDelay) = (Add<TextMeshProUGUI>("Loading"), Add<TextMeshProUGUI>("AutoSave"), Go("Warning"), 0.1f));
        Add<CreditsMenu>("Credits", setup: c => (c.CreditsRectTransform, c.CreditsDelay) = ((RectTransform)new GameObject("Roll", typeof(RectTransform)).transform, 0.1f));
        // The rig's brick starts at y -3, below the floor's top at -1.5. It reaches the player's
        // hand only through the freakout clip's PutBrickInHand event.
        var rig = Add<AnimationEventHandler>("Rig", setup: h => h.Brick = Holdable<Brick>("Brick", new(0, -3, 0)));
        EndingManager e = Add<EndingManager>("Endings", setup: m =>
        {
            // Fills every public field by its type: 0.1 s clips, inactive objects, tape videos,
            // transforms at the origin, and each non-behaviour component on its own new object.
            // Any other field keeps the value Wire or the defaults gave it. The lines after the
            // loop then override some of these.
            foreach (var f in typeof(EndingManager).GetFields())
            {
                System.Type t = f.FieldType;
                f.SetValue(m, t == typeof(AnimationClip) ? Clip(f.Name, 0.1f) : t == typeof(GameObject) ? Go(f.Name, false) : t == typeof(TapeVideo) ? Video(f.Name) : t == typeof(Transform) ? Point(f.Name, default)
                    : typeof(Component).IsAssignableFrom(t) && !typeof(MonoBehaviour).IsAssignableFrom(t) ? Go(f.Name).AddComponent(t) : f.GetValue(m));
            }
            (m.MainTVRef, m.TVRef, m.EndingTime, m.CameraLerpToDirTime, m.MonsterRenderer.enabled) = (tv, tv, 0.1f, 0.1f, false);
            // The exit trigger stands in front of the player, within reach of Walk's half second
            // of forward movement.
            m.PlayerEndingTrigger = Add<PlayerTrigger>("Exit", new(0, -0.5f, 1.5f), t => t.GetComponent<Collider>().isTrigger = true);
            (m.TVSmashClickable, m.WindowVideoPlayers) = (Hide(Clickable("Smash", new(0, -0.5f, 2))), new[] { Add<VideoPlayer>("Window") });
            // The meat starts disabled, so the trapped ending's check on Meats[0].enabled shows
            // that the ending switched it on.
            m.Meats = new[] { Add<SwingingMeat>("Meat", setup: s => { s.gameObject.AddComponent<SkinnedMeshRenderer>(); s.enabled = false; }) };
            // One event at 0.05 s, halfway through the 0.1 s freakout clip, puts the brick in
            // hand; the first ending's IsType check depends on it.
            m.TVFreakoutPlayerAnim.events = new[] { new AnimationEvent { functionName = "PutBrickInHand", time = 0.05f } };
            // Runs after the field loop, which made the clips, so the rig's animator receives
            // every clip's events.
            Animate(rig.gameObject, typeof(EndingManager).GetFields().Select(f => f.GetValue(m)).OfType<AnimationClip>().ToArray());
        });
        // Managers come last so the animation manager finds the rig's animator when it wakes.
        Managers();
        return e;
    }

    // The tape in the TV plays a scene that starts the ending.
    static void Play(TapeEvent ending) => TV.Instance.CurrentTape.PlayScene(Scene(ending.name, ending));

    static void Walk() { Engine.PressKey(KeyCode.W); Engine.Run(0.5f); Engine.ReleaseKey(KeyCode.W); }

    [Fact]
    public void EachEndingIsSavedAwardedAndLoopsBack()
    {
        EndingManager e = Attic();
        Save.SetVariable(SaveVariables.SecretTapesUnlocked, 5);
        e.TVRef.CameraZoomTransform.rotation = Quaternion.Euler(0, 7, 0); // a turned zoom spot: the camera turn back to the TV lands off target by rounding
        Play(e.CreditsEndingEvent);
        Engine.Run(0.5f);
        // Half a second into the credits ending, the sun flag is saved and the smash target is
        // showing.
        Assert.True(Save.GetBool(SaveVariables.SunEndingObtained) && e.TVSmashClickable.gameObject.activeSelf);
        Assert.IsType<Brick>(Player.HeldObject);
        // Smashing the TV with the held brick leaves the brick parented to the TV mesh and the
        // broken TV shown within 1.5 s.
        Click(e.TVSmashClickable);
        Engine.Run(1.5f);
        Assert.Same(e.TVRef.MainTVMesh.transform, Object.FindObjectOfType<Brick>(true).transform.parent);
        Assert.True(e.BrokenTV.activeSelf && Achieved("SUN_END_ACHIEVEMENT_1_16") && Achieved("TRUE_END_ACHIEVEMENT_1_17") && Save.GetBool(SaveVariables.TrueEndingObtained));
        // Three more seconds bring the loader to Title.
        Engine.Run(3f);
        Assert.Equal("Title", Engine.ActiveScene);

        // A fresh attic, since the previous ending ended on Title.
        e = Attic();
        Play(e.TrappedEndingEvent);
        Engine.Run(0.2f);
        Assert.True(Save.GetBool(SaveVariables.TrappedEndingObtained) && e.MeatMan.activeSelf && e.Meats[0].enabled);
        // The trapped ending needs the player to walk before the camera settles on the trapped-end
        // camera transform.
        Walk();
        Engine.Run(5f);
        Assert.Same(e.TrappedEndCameraTransform, PlayerCamera.Instance.Cam.transform.parent);
        Assert.True(Achieved("MEAT_END_ACHIEVEMENT_1_14"));
        Engine.Run(3f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Play(e.MonsterEndingEvent);
        // The monster ending needs no walk and is back on Title after a second in all.
        Engine.Run(0.5f);
        Assert.True(Save.GetBool(SaveVariables.MonsterEndingObtained) && e.MonsterRenderer.enabled && Achieved("MONSTER_END_ACHIEVEMENT_1_13"));
        Engine.Run(0.5f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        Play(e.EmptyAtticEndingEvent);
        Engine.Run(0.1f);
        Assert.True(Save.GetBool(SaveVariables.EmptyEndingObtained));
        // 0.1 s into the empty ending, no holdable object is left in the scene.
        Assert.Empty(Object.FindObjectsOfType<HoldableObject>());
        Walk();
        Engine.Run(3f);
        Assert.True(Achieved("EMPTY_END_ACHIEVEMENT_1_15"));
        Engine.Run(1f);
        Assert.Equal("Title", Engine.ActiveScene);

        e = Attic();
        // A puzzle is set so the check below can show that the demo ending clears it. This is the
        // only ending that loads Attic instead of Title.
        Save.CurrentPuzzle = "Episode 5 - SeeNSay";
        Play(e.DemoEndingEvent);
        Engine.Run(3f);
        Assert.Equal("", Save.CurrentPuzzle);
        Assert.Equal("Attic", Engine.ActiveScene);
    }
}
