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
            (b.PageTurnAnim, b.PageTurnFmodEvent) = (Clip("PageTurn", 0.3f), Ev("PageTurn"));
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
        Assert.True(Playing("PageTurn"));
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
        (c.CorkboardClickable, c.CipherBottom, c.CipherPinFmodEvent) = (Clickable("Board", c.transform.position, c.transform), new GameObject("PinnedCipher"), Ev("Pin"));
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
        Assert.True(board.CipherBottom.activeSelf && Playing("Pin"));
        Assert.True(Save.GetBool(SaveVariables.UnlockedCipher));

        Engine.Reset();
        Common(null);
        board = BuildCorkboard();
        Managers();
        Assert.True(board.CipherBottom.activeSelf);
        Assert.False(board.CipherBottomHoldable.gameObject.activeSelf);
    }
}
