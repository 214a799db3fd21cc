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
        Material[] Mats(string n) => Enumerable.Range(0, 5).Select(i => new Material(n + i)).ToArray();
        BookClickable Picture(string n, float x, float y, Transform t) => new BookClickable { Clickable = Clickable(n, new Vector3(x, y, 2.5f), t), ColoredMaterial = new Material(n + "Coloured") };
        BookPage Page(string n, float y, Transform t, params BookClickable[] decoys)
        {
            Material[] m = Mats(n);
            return new BookPage { TopLeftPageMaterial = m[0], BotLeftPageMaterial = m[1], TopRightPageMaterial = m[2], BotRightPageMaterial = m[3], BookClickables = new[] { Picture(n + "A", -0.3f, y, t), Picture(n + "B", 0.3f, y, t) }, OtherClickables = decoys };
        }
        ColoringBook book = Add<ColoringBook>("Book", new Vector3(0, 0, 3), b =>
        {
            b.InteractClickable = Clickable("BookBox", b.transform.position, b.transform);
            (b.AdditionalInteractClickables, b.CameraZoomTransform) = (new ClickableObject[0], Point("BookZoom", new Vector3(0, 0, 1.5f)));
            b.Pages = new[] { Page("Page1", 0, b.transform), Page("Page2", -0.3f, b.transform, Picture("Decoy", 0, 0.3f, b.transform)) };
            (b.AnimatedPageRenderer, b.StaticPageRenderer) = (Add<SkinnedMeshRenderer>("AnimatedPage"), Add<SkinnedMeshRenderer>("StaticPage"));
            (b.AnimatedPageRenderer.sharedMaterials, b.StaticPageRenderer.sharedMaterials) = (Mats("Animated"), Mats("Static"));
            b.PageTurnAnim = Clip("PageTurn", 0.3f);
            Animate(b.gameObject, b.PageTurnAnim);
        });
        Managers();
        BookPage first = book.Pages[0], second = book.Pages[1];
        Assert.False(first.BookClickables[0].Clickable.gameObject.activeSelf);
        Click(book.InteractClickable);
        Engine.Run(0.3f);
        Click(first.BookClickables[0].Clickable);
        Assert.Same(first.BookClickables[0].ColoredMaterial, book.AnimatedPageRenderer.sharedMaterials[2]);
        Click(first.BookClickables[1].Clickable);
        Assert.Same(second.TopRightPageMaterial, book.StaticPageRenderer.sharedMaterials[1]);
        Assert.True(Playing("PageTurnFmodEvent"));
        Engine.Run(0.4f);
        Assert.True(second.BookClickables[0].Clickable.gameObject.activeSelf && second.OtherClickables[0].Clickable.CanClick);

        Click(second.OtherClickables[0].Clickable);
        Click(second.BookClickables[0].Clickable); // the decoy took a place: wrong
        Assert.Same(first.TopRightPageMaterial, book.StaticPageRenderer.sharedMaterials[1]);
        Engine.Run(0.4f);
        Assert.True(first.BookClickables[0].Clickable.gameObject.activeSelf && first.BookClickables[0].Clickable.CanClick);
        Assert.False(second.BookClickables[1].Clickable.gameObject.activeSelf);
    }

    static Corkboard BuildCorkboard() => Add<Corkboard>("Corkboard", new Vector3(0, 0, 3), c =>
    {
        (c.CorkboardClickable, c.CipherBottom) = (Clickable("Board", c.transform.position, c.transform), Go("PinnedCipher", false));
        c.CipherBottom.SetActive(false);
        c.CipherBottomHoldable = Holdable<HoldableObject>("CipherBottom", new Vector3(0.5f, -0.5f, 2));
    });

    [Fact]
    public void CipherPiecePinnedOnTheCorkboardStaysPinned()
    {
        Common("Episode 3b - Splice Mixtape");
        Corkboard board = BuildCorkboard();
        Managers();
        Click(board.CipherBottomHoldable);
        Click(board.CorkboardClickable);
        Assert.Null(Player.HeldObject);
        Assert.False(board.CipherBottomHoldable.gameObject.activeSelf);
        Assert.True(board.CipherBottom.activeSelf && Playing("CipherPinFmodEvent"));
        Assert.True(Save.GetBool(SaveVariables.UnlockedCipher));

        Engine.Reset();
        Common(null);
        board = BuildCorkboard();
        Managers();
        Assert.True(board.CipherBottom.activeSelf);
        Assert.False(board.CipherBottomHoldable.gameObject.activeSelf);
    }

    /// <summary>The doll at (0,0,3) wanting the rose, and a grown plant with the given flower.</summary>
    static Doll BuildDoll(Material flower, Material rose, out HoldableObject plant)
    {
        plant = Holdable<HoldableObject>("Plant", new Vector3(0.6f, -0.5f, 2), h =>
        {
            Add<Animator>("PlantAnim", parent: h.transform);
            var p = h.gameObject.AddComponent<PottedPlant>();
            (p.FlowerMaterial, p.StartGrown) = (flower, true);
        });
        return Add<Doll>("Doll", new Vector3(0, 0, 3), d =>
        {
            (d.DollClickable, d.DollBodyMeshFilter, d.DollHoldingMesh) = (Clickable("DollBox", d.transform.position, d.transform), d.gameObject.AddComponent<MeshFilter>(), new Mesh());
            d.AddedFlowerMesh = Add<MeshRenderer>("Flower", d.transform.position, parent: d.transform);
            d.AddedFlowerMesh.gameObject.SetActive(false);
            d.CorrectFlowerMaterial = rose;
            (d.AnimatedScissorObj, d.SecretTapeTransform) = (new GameObject("CuttingScissors"), Point("TapeSpot", new Vector3(0, 0.3f, 3)));
            d.AnimatedScissorObj.SetActive(false);
            d.DollHeadHoldable = Holdable<HoldableObject>("Head", new Vector3(0, 0.2f, 3));
            d.DollHeadRigidbody = d.DollHeadHoldable.HeldObjRigidbody;
            d.DollHeadRigidbody.isKinematic = true;
            d.Battery = Holdable<Battery>("Battery", new Vector3(0, 0, 3.5f));
            d.Battery.gameObject.SetActive(false);
            d.SecretTape = Holdable<HoldableObject>("DollTape", new Vector3(0, 0, 3.5f));
            d.ScissorCutClip = Clip("Snip", 0.5f, ("AnimEvent_HeadSnipped", 0.2f));
            Animate(d.gameObject, d.ScissorCutClip);
        });
    }

    [Fact]
    public void DollTakesTheRightFlowerForTheTapeAndScissorsFreeTheBattery()
    {
        Common("Episode 2a - Doll");
        var rose = new Material("Rose");
        Doll doll = BuildDoll(new Material("Tulip"), rose, out HoldableObject plant);
        Managers();
        Click(plant);
        Click(doll.DollClickable);
        Assert.False(plant.gameObject.activeSelf);
        Assert.True(Playing("IncorrectFlowerVoiceline"));
        Engine.MoveMouse(3600, 0);
        Engine.Run(0.1f);
        Assert.False(Save.GetBool(SaveVariables.PlantUsed));

        Engine.Reset();
        Common("Episode 2a - Doll");
        doll = BuildDoll(rose, rose, out plant);
        Scissors scissors = Holdable<Scissors>("Scissors", new Vector3(-0.6f, -0.5f, 2));
        Managers();
        Click(plant);
        Click(doll.DollClickable);
        Assert.False(plant.gameObject.activeSelf);
        Assert.Same(doll.CorrectFlowerMaterial, doll.AddedFlowerMesh.sharedMaterial);
        Assert.True(Playing("CorrectFlowerVoiceline"));
        Engine.MoveMouse(3600, 0); // looks away
        Engine.Run(0.1f);
        Assert.True(Save.GetBool(SaveVariables.PlantUsed));
        Assert.Same(doll.DollHoldingMesh, doll.DollBodyMeshFilter.sharedMesh);
        Assert.Equal(doll.SecretTapeTransform.position, doll.SecretTape.transform.position);

        Engine.MoveMouse(3600, 0);
        Engine.Run(0.1f);
        Click(scissors);
        Click(doll.DollClickable);
        Assert.False(scissors.gameObject.activeSelf || Player.CanDropObjects);
        Assert.True(doll.AnimatedScissorObj.activeSelf && doll.Battery.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(doll.DollHeadRigidbody.isKinematic);
        Assert.True(Playing("DecapitationVoiceline"));
        Assert.False(Save.GetBool(SaveVariables.DollHasHead));
        Assert.True(scissors.gameObject.activeSelf && Player.CanDropObjects);
        ClickAt(new Vector3(0.5f, -1.5f, 1.5f));
        Click(doll.DollClickable);
        Assert.Same(doll.Battery, Player.HeldObject);
    }
}
