using CommandTerminal;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    /// <summary>
    /// Colouring book puzzle: each page's BookClickables must be clicked in array order; a right
    /// order turns forward a page, a wrong order turns back one (or redraws page 0).
    /// </summary>
    public class ColoringBook : InteractableObject
    {
        [Header("Coloring Book Vars")]
        public AnimationClip PageTurnAnim;
        public FMODUnity.EventReference PageTurnFmodEvent;
        public FMODUnity.EventReference PageScribbleFmodEvent;
        public SkinnedMeshRenderer AnimatedPageRenderer;
        public SkinnedMeshRenderer StaticPageRenderer;
        public BookPage[] Pages;

        private BookPage currentPage;
        private List<ClickableObject> clickedObjects = new List<ClickableObject>();
        private int currentPageIndex = 0;

        public override void ZoomInFinished()
        {
            base.ZoomInFinished();
            // Page's Clickables are only on when the player is in the coloring book
            for (int i = 0; i < currentPage.BookClickables.Length; i++)
            {
                currentPage.BookClickables[i].Clickable.gameObject.SetActive(true);
            }

            for (int i = 0; i < currentPage.OtherClickables.Length; i++)
            {
                currentPage.OtherClickables[i].Clickable.gameObject.SetActive(true);
            }
        }

        public override void BackButtonClicked()
        {
            base.BackButtonClicked();

            // Page's Clickables are only on when the player is in the coloring book
            for (int i = 0; i < currentPage.BookClickables.Length; i++)
            {
                currentPage.BookClickables[i].Clickable.gameObject.SetActive(false);
            }

            for (int i = 0; i < currentPage.OtherClickables.Length; i++)
            {
                currentPage.OtherClickables[i].Clickable.gameObject.SetActive(false);
            }
        }

        private void SetNextPageMaterials(BookPage page)
        {
            // sharedMaterials returns a copy, so the arrays must be assigned back at the end for
            // any change to show.
            Material[] animatedMaterials = AnimatedPageRenderer.sharedMaterials;
            Material[] staticMaterials = StaticPageRenderer.sharedMaterials;

            // Set the two new materials
            animatedMaterials[0] = staticMaterials[1];
            animatedMaterials[1] = staticMaterials[4];

            // Set the two old materials
            staticMaterials[2] = animatedMaterials[2];
            staticMaterials[3] = animatedMaterials[3];

            // Set the animated materials to the next two materials
            animatedMaterials[2] = page.TopLeftPageMaterial;
            animatedMaterials[3] = page.BotLeftPageMaterial;

            // Set the static materials to the next two materials
            staticMaterials[1] = page.TopRightPageMaterial;
            staticMaterials[4] = page.BotRightPageMaterial;

            // Set the mesh renders back to their materials
            AnimatedPageRenderer.sharedMaterials = animatedMaterials;
            StaticPageRenderer.sharedMaterials = staticMaterials;
        }

        public override void Start()
        {
            base.Start();

            // Clickables stay hidden until ZoomInFinished, so none can be clicked before the
            // player is in the book.
            for (int j = 0; j < Pages.Length; j++)
            {
                for (int i = 0; i < Pages[j].BookClickables.Length; i++)
                {
                    Pages[j].BookClickables[i].Clickable.OnClickUpEvent += AddPageClickableToClickedObjects;
                    Pages[j].BookClickables[i].Clickable.gameObject.SetActive(false);
                }

                for (int i = 0; i < Pages[j].OtherClickables.Length; i++)
                {
                    Pages[j].OtherClickables[i].Clickable.OnClickUpEvent += AddPageClickableToClickedObjects;
                    Pages[j].OtherClickables[i].Clickable.gameObject.SetActive(false);
                }
            }

            // The check follows the wiring loop, so an empty book still returns before Pages[0] is
            // read; a book with zero pages leaves currentPage null and later zoom calls will fail.
            if (Pages.Length == 0)
            {
                Debug.LogError("There's no pages in the coloring book!");
                return;
            }

            currentPage = Pages[0];

            // Each time we start, go through all our mesh renderers and set them to their respective meshes (will fix certain errors we dont want happening)
            SetActivePageMaterial(BookClickablePosition.TopRight, currentPage.TopRightPageMaterial);
            SetActivePageMaterial(BookClickablePosition.BotRight, currentPage.BotRightPageMaterial);
            SetActivePageMaterial(BookClickablePosition.TopLeft, currentPage.TopLeftPageMaterial);
            SetActivePageMaterial(BookClickablePosition.BotLeft, currentPage.BotLeftPageMaterial);

            // Playing the turn clip at normalized time 1 snaps the page to its end pose on load
            // without a visible flip.
            AnimationManager.Instance.GetClipAnimator(PageTurnAnim).Play(PageTurnAnim.name, 0, 1);
        }

        /// <summary>
        /// Slot layout used throughout: animated renderer 2 = top left, 3 = bottom left; static
        /// renderer 1 = top right, 4 = bottom right.
        /// </summary>
        private void SetActivePageMaterial(BookClickablePosition clickedPos, Material newMat)
        {
            Material[] animatedMaterials = AnimatedPageRenderer.sharedMaterials;
            Material[] staticMaterials = StaticPageRenderer.sharedMaterials;

            // When the player clicks an object, change the texture matching the clickable position
            if (clickedPos == BookClickablePosition.TopLeft)
            {
                animatedMaterials[2] = newMat;
                AnimatedPageRenderer.sharedMaterials = animatedMaterials;
            }
            if (clickedPos == BookClickablePosition.BotLeft)
            {
                animatedMaterials[3] = newMat;
                AnimatedPageRenderer.sharedMaterials = animatedMaterials;
            }
            if (clickedPos == BookClickablePosition.TopRight)
            {
                staticMaterials[1] = newMat;
                StaticPageRenderer.sharedMaterials = staticMaterials;
            }
            if (clickedPos == BookClickablePosition.BotRight)
            {
                staticMaterials[4] = newMat;
                StaticPageRenderer.sharedMaterials = staticMaterials;
            }
        }

        // When we coloring book pages are clicked, add are the objects to a array to check if they are correct, also change materials
        public void AddPageClickableToClickedObjects(GameObject clickedObject)
        {
            AudioManager.PlaySFX(PageScribbleFmodEvent);

            ClickableObject newClickable = clickedObject.GetComponent<ClickableObject>();
            // Disabling the clickable stops the same picture being added twice, which would fill
            // the count early.
            newClickable.SetClickable(false);

            // OtherClickables are also counted here, so a decoy click uses up one of the page's
            // needed slots and makes the order check fail.
            clickedObjects.Add(newClickable);

            // Find the book clickable on the current page and set the material when a book clickable is clicked
            for (int i = 0; i < currentPage.BookClickables.Length; i++)
            {
                // Find which clickable was clicked to set the material
                if (clickedObject == currentPage.BookClickables[i].Clickable.gameObject)
                {
                    SetActivePageMaterial(currentPage.BookClickables[i].ClickablePos, currentPage.BookClickables[i].ColoredMaterial);
                }
            }

            // Find the other clickable on the current page and set the material  when a other clickable is clicked
            for (int i = 0; i < currentPage.OtherClickables.Length; i++)
            {
                // Find which clickable was clicked to set the material
                if (clickedObject == currentPage.OtherClickables[i].Clickable.gameObject)
                {
                    SetActivePageMaterial(currentPage.OtherClickables[i].ClickablePos, currentPage.OtherClickables[i].ColoredMaterial);
                }
            }

            // If the player has clicked all the needed clickables for a page
            if (clickedObjects.Count == currentPage.BookClickables.Length)
            {
                // Check if player has clicked the correct chronological order (if not, we play wrong sfx)
                bool isCorrect = true;
                // Position i of the click list must match BookClickables[i]; one mismatch at any
                // index marks the whole attempt wrong.
                for (int i = 0; i < clickedObjects.Count; i++)
                {
                    if (clickedObjects[i] != currentPage.BookClickables[i].Clickable)
                    {
                        isCorrect = false;
                    }
                }

                // Once finished with the current page, clear the clickables clicked
                for (int i = 0; i < currentPage.BookClickables.Length; i++)
                {
                    currentPage.BookClickables[i].Clickable.gameObject.SetActive(false);
                }
                for (int i = 0; i < currentPage.OtherClickables.Length; i++)
                {
                    currentPage.OtherClickables[i].Clickable.gameObject.SetActive(false);
                }

                // Go through next page with correct material or a wrong material
                if (isCorrect)
                {
                    Debug.Log("Correct!");

                    // On the last page a correct order does not advance; only an error is logged
                    // and the same page turns in place with its coloured materials still on.
                    if (currentPageIndex < Pages.Length - 1)
                    {
                        currentPageIndex++;
                        SetNextPageMaterials(Pages[currentPageIndex]);
                        currentPage = Pages[currentPageIndex];
                    }
                    else
                    {
                        Debug.LogError("Current page index greater than page count! What went wrong?!");
                    }
                }
                else
                {
                    Debug.Log("Incorrect...");

                    // But if not the last page, we can go back to our old page. If was last page, can't go back, so just set it to current page
                    if (currentPageIndex > 0)
                    {
                        currentPageIndex--;
                        SetNextPageMaterials(Pages[currentPageIndex]);
                        currentPage = Pages[currentPageIndex];
                    }
                    else
                    {
                        // Redrawing page 0 with its own materials resets the coloured pictures
                        // back to the page's base look.
                        SetNextPageMaterials(currentPage);
                    }
                }

                // Play page turn for both correct and wrong pages
                AudioManager.PlaySFX(PageTurnFmodEvent);
                // Clickables stay off until PageTurnAnimFinished, so no clicks land mid-turn.
                AnimationManager.Instance.PlayAnimation(PageTurnAnim, PageTurnAnimFinished);

                // Lastly clear all the clickables chosen
                clickedObjects.Clear();
            }
        }

        private void PageTurnAnimFinished()
        {
            // Reactivate all the clickables on the new page
            for (int i = 0; i < currentPage.BookClickables.Length; i++)
            {
                currentPage.BookClickables[i].Clickable.gameObject.SetActive(true);
                // SetClickable(true) undoes the disable made on each click; reactivating the
                // object alone would leave them unclickable.
                currentPage.BookClickables[i].Clickable.SetClickable(true);
            }
            for (int i = 0; i < currentPage.OtherClickables.Length; i++)
            {
                currentPage.OtherClickables[i].Clickable.gameObject.SetActive(true);
                currentPage.OtherClickables[i].Clickable.SetClickable(true);
            }
        }
    }
}
