using System.Linq;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticCraftJobs : EngineTest
{
    [Fact]
    public void ColouringPicturesInOrderTurnsThePageAndAMistakeTurnsBack()
    {
        Common("Episode 2b - Jumbo Coloring Book");
        // Five new materials named n0 to n4, so every page and renderer slot holds its own
        // instance and Assert.Same can tell them apart.
        Material[] Mats(string n) => Enumerable.Range(0, 5).Select(i => new Material(n + i)).ToArray();
        ColoringBook book = Add<ColoringBook>("Book", new(0, 0, 3), b =>
        {
            // A picture is a clickable at (x, y, 2.5) under the book, with a coloured material of
            // its own name.
            BookClickable Picture(string n, float x, float y) => new BookClickable { Clickable = Clickable(n, new(x, y, 2.5f), b.transform), ColoredMaterial = new Material(n) };
            // A page takes its four quarter materials from Mats(n) in order and two pictures side
            // by side at x = -0.3 and 0.3 on height y; any decoys become the page's
            // OtherClickables.
            BookPage Page(string n, float y, params BookClickable[] decoys)
            {
                Material[] m = Mats(n);
                return new BookPage { TopLeftPageMaterial = m[0], BotLeftPageMaterial = m[1], TopRightPageMaterial = m[2], BotRightPageMaterial = m[3], BookClickables = new[] { Picture(n + "A", -0.3f, y), Picture(n + "B", 0.3f, y) }, OtherClickables = decoys };
            }
            Zoomable(b);
            (b.Pages, b.PageTurnAnim) = (new[] { Page("Page1", 0), Page("Page2", -0.3f, Picture("Decoy", 0, 0.3f)) }, Clip("PageTurn", 0.3f));
            (b.AnimatedPageRenderer, b.StaticPageRenderer) = (Add<SkinnedMeshRenderer>("AnimatedPage", setup: r => r.sharedMaterials = Mats("A")), Add<SkinnedMeshRenderer>("StaticPage", setup: r => r.sharedMaterials = Mats("S")));
            Animate(b.gameObject, b.PageTurnAnim);
        });
        Managers();
        BookClickable[] first = book.Pages[0].BookClickables, second = book.Pages[1].BookClickables;
        // Before ZoomIn the first page's pictures are expected to be hidden.
        Assert.False(first[0].Clickable.gameObject.activeSelf);
        ZoomIn(book);
        Click(first[0].Clickable);
        // Colouring the first picture puts its material in slot 2 of the animated page's renderer.
        Assert.Same(first[0].ColoredMaterial, book.AnimatedPageRenderer.sharedMaterials[2]);
        // Completing the page puts page 2's top-right material in slot 1 of the static renderer
        // and plays the turn sound; once the 0.3 s turn clip has run (0.4 s here), page 2's
        // pictures are shown.
        Click(first[1].Clickable);
        Assert.Same(book.Pages[1].TopRightPageMaterial, book.StaticPageRenderer.sharedMaterials[1]);
        Assert.True(Playing("PageTurnFmodEvent"));
        Engine.Run(0.4f);
        Assert.True(second[0].Clickable.gameObject.activeSelf);

        // Clicking the decoy before the first picture breaks the order: the static renderer goes
        // back to page 1's top-right material, and after the turn page 1's first picture is shown
        // and clickable again while page 2's second picture is hidden.
        Click(book.Pages[1].OtherClickables[0].Clickable);
        Click(second[0].Clickable); // the decoy took a place: wrong
        Assert.Same(book.Pages[0].TopRightPageMaterial, book.StaticPageRenderer.sharedMaterials[1]);
        Engine.Run(0.4f);
        Assert.True(first[0].Clickable.gameObject.activeSelf && first[0].Clickable.CanClick);
        Assert.False(second[1].Clickable.gameObject.activeSelf);
    }

    /// <summary>
    /// The board at (0,0,3) has a clickable at its own position, the pinned cipher hidden, and a
    /// loose cipher piece at (0.5, -0.5, 2) to carry to it.
    /// </summary>
    static Corkboard Corkboard() => Add<Corkboard>("Corkboard", new(0, 0, 3), c =>
        (c.CorkboardClickable, c.CipherBottom, c.CipherBottomHoldable) = (Clickable("Board", c.transform.position, c.transform), Go("PinnedCipher", false), Holdable<HoldableObject>("CipherBottom", new(0.5f, -0.5f, 2))));

    [Fact]
    public void CipherPiecePinnedOnTheCorkboardStaysPinned()
    {
        Common("Episode 3b - Splice Mixtape");
        Corkboard board = Corkboard();
        Managers();
        // Picks up the piece, then clicks the board with it; pinning empties the hand, shows the
        // pinned cipher, hides the loose piece and sets UnlockedCipher in the save.
        Click(board.CipherBottomHoldable, board.CorkboardClickable);
        Assert.Null(Player.HeldObject);
        Assert.True(board.CipherBottom.activeSelf && !board.CipherBottomHoldable.gameObject.activeSelf);
        Assert.True(Playing("CipherPinFmodEvent") && Save.GetBool(SaveVariables.UnlockedCipher));

        // After Reset the rebuilt board gets no clicks, so its pinned look can come only from the
        // saved state.
        Engine.Reset();
        Common(null);
        board = Corkboard();
        Managers();
        Assert.True(board.CipherBottom.activeSelf && !board.CipherBottomHoldable.gameObject.activeSelf);
    }

    // The doll at (0,0,3) wanting the rose, and a grown plant with the given flower.
    static Doll Doll(Material flower, Material rose, out HoldableObject plant)
    {
        // The plant starts grown with the given flower material; the doll checks it against
        // CorrectFlowerMaterial, which both tests set to the rose.
        plant = Holdable<HoldableObject>("Plant", new(0.6f, -0.5f, 2), h =>
        {
            Add<Animator>("PlantAnim", parent: h.transform);
            var p = h.gameObject.AddComponent<PottedPlant>();
            (p.FlowerMaterial, p.StartGrown) = (flower, true);
        });
        return Add<Doll>("Doll", new(0, 0, 3), d =>
        {
            (d.DollClickable, d.DollBodyMeshFilter, d.DollHoldingMesh, d.CorrectFlowerMaterial) = (Clickable("DollBox", d.transform.position, d.transform), d.gameObject.AddComponent<MeshFilter>(), new Mesh(), rose);
            (d.AddedFlowerMesh, d.AnimatedScissorObj, d.SecretTapeTransform) = (Hide(Add<MeshRenderer>("Flower", d.transform.position, parent: d.transform)), Go("CuttingScissors", false), Point("TapeSpot", new(0, 0.3f, 3)));
            // The head starts kinematic; the scissor cut is what turns that off, as asserted in
            // the test below.
            d.DollHeadHoldable = Holdable<HoldableObject>("Head", new(0, 0.2f, 3), h => h.GetComponent<Rigidbody>().isKinematic = true);
            (d.DollHeadRigidbody, d.Battery, d.SecretTape) = (d.DollHeadHoldable.HeldObjRigidbody, Hide(Holdable<Battery>("Battery", new(0, 0, 3.5f))), Holdable<HoldableObject>("DollTape", new(0, 0, 3.5f)));
            // The snip clip lasts 0.5 s with AnimEvent_HeadSnipped at 0.2 s, so a 0.6 s run passes
            // both the event and the clip's end.
            Animate(d.gameObject, d.ScissorCutClip = Clip("Snip", 0.5f, ("AnimEvent_HeadSnipped", 0.2f)));
        });
    }

    [Fact]
    public void DollTakesTheRightFlowerForTheTapeAndScissorsFreeTheBattery()
    {
        Common("Episode 2a - Doll");
        var rose = new Material("Rose");
        Doll doll = Doll(new Material("Tulip"), rose, out HoldableObject plant);
        Managers();
        // A wrong flower is still taken: the plant is hidden and the incorrect line plays, yet
        // PlantUsed stays false after the player looks away.
        Click(plant, doll.DollClickable);
        Assert.True(Playing("IncorrectFlowerVoiceline") && !plant.gameObject.activeSelf);
        Engine.MoveMouse(3600, 0);
        Engine.Run(0.1f);
        Assert.False(Save.GetBool(SaveVariables.PlantUsed));

        // Second round with the rose: Reset, then Common with the same episode, gives a fresh doll
        // and plant.
        Engine.Reset();
        Common("Episode 2a - Doll");
        doll = Doll(rose, rose, out plant);
        Scissors scissors = Holdable<Scissors>("Scissors", new(-0.6f, -0.5f, 2));
        Managers();
        Click(plant, doll.DollClickable);
        Assert.True(Playing("CorrectFlowerVoiceline") && !plant.gameObject.activeSelf);
        // The flower shows on the doll in the rose material; after looking away, the save marks
        // the plant used, the body switches to its holding mesh and the tape moves to the tape
        // spot.
        Assert.Same(rose, doll.AddedFlowerMesh.sharedMaterial);
        Engine.MoveMouse(3600, 0); // looks away
        Engine.Run(0.1f);
        Assert.True(Save.GetBool(SaveVariables.PlantUsed));
        Assert.Same(doll.DollHoldingMesh, doll.DollBodyMeshFilter.sharedMesh);
        Assert.Equal(doll.SecretTapeTransform.position, doll.SecretTape.transform.position);

        Engine.MoveMouse(3600, 0);
        Engine.Run(0.1f);
        // While the cut runs, the scissors are hidden, dropping is blocked, and the animated
        // scissors and the battery are shown.
        Click(scissors, doll.DollClickable);
        Assert.False(scissors.gameObject.activeSelf || Player.CanDropObjects);
        Assert.True(doll.AnimatedScissorObj.activeSelf && doll.Battery.gameObject.activeSelf);
        // After the clip the line plays, the head falls free, DollHasHead is false, and the
        // scissors come back with dropping allowed.
        Engine.Run(0.6f);
        Assert.True(Playing("DecapitationVoiceline") && !doll.DollHeadRigidbody.isKinematic);
        Assert.False(Save.GetBool(SaveVariables.DollHasHead));
        Assert.True(scissors.gameObject.activeSelf && Player.CanDropObjects);
        // With the hand emptied, a click on the doll now gives the player the battery.
        Drop();
        Click(doll.DollClickable);
        Assert.Same(doll.Battery, Player.HeldObject);
    }
}
