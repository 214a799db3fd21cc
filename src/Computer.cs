/*
 * Library terminal that shows database records as lists of generated buttons: a book's check-out
 * history, a customer's borrowed books, or search results. Each display clears the old buttons,
 * switches to one of three screens and records what it showed in latestInfo. Go back buttons
 * capture the previous record before it is overwritten and return to it through GoBack. The last
 * search is kept so GoBack can rebuild it when no record was shown. A customer flagged with a
 * secret tape gets an extra button that places a tape in the world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FMODUnity;

public class Computer : InteractableObject {
    [Header("Computer")]
    public LibraryDatabase database;

    public GameObject homeScreen;
    public GameObject listScreen;
    public GameObject errorScreen;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI errorText;

    public TMP_InputField inputField;

    public Image profilePicture;
    public Sprite defaultProfilePicture;

    public Transform buttonsContainer;
    public MenuButton buttonTemplate;

    /// <summary>
    /// The record shown by the last book or customer display. A search sets it to null, so going
    /// back from a customer opened from the search results returns to that list.
    /// </summary>
    public HistoryInfo latestInfo;

    public EventReference clickFmodEvent;


    /// <summary>
    /// Every button made by CreateButton. Clear destroys them all before each new display.
    /// </summary>
    private List<MenuButton> buttons = new List<MenuButton>();

    [Header("Secret Tape")]
    public EventReference secretTapeSfx;
    public Transform secretTapePosition;
    public string secretTapeText = "DON'T WATCH";

    /// <summary>
    /// Last search text and results. It stays set after later displays, so GoBack with a null
    /// record returns to it.
    /// </summary>
    public SearchInfo searchInfo;

    public class SearchInfo {
        public string text;
        public List<CustomerInfo> customers;
    }

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }
        Canvas canvas = GetComponentInChildren<Canvas>();

        if (canvas.worldCamera == null) {
            canvas.worldCamera = Camera.main;
            Debug.LogWarning("Computer Canvas is missing Event Camera. Setting Canvas Camera to Camera.Main", GetComponentInChildren<Canvas>());
        }

        return true;
    }

    public override void Event_OnClick(GameObject clickedObject) {
        base.Event_OnClick(clickedObject);
    }

    public override void ZoomInFinished() {
        base.ZoomInFinished();
        // Typing is enabled only while zoomed in; the back button disables it again.
        inputField.enabled = true;
    }

    public override void BackButtonClicked() {
        base.BackButtonClicked();
        inputField.enabled = false;
    }

    /// <summary>
    /// Returns true only for an intact record. BookScanner uses the result to choose its success or
    /// fail sound.
    /// </summary>
    public bool ScanBook(BookProp book) {
        return DisplayBookHistory(book.info, book.isBarcode);

    }

    public bool DisplayBookHistory(BookInfo info, bool isBarcode) {
        Clear();

        LibraryDatabase.CheckOutHistory history = database.GetBookHistory(info);
        // A book missing from the database leaves the screen empty after Clear and reports
        // failure.
        if (history == null) {
            Debug.LogError("No history found for: " + info.name);
            return false;
        }

        // A broken record shows the error screen only for non-barcode books. A barcode book still
        // gets the list, but the method returns false at the end.
        if (history.recordBroken && !isBarcode) {
            DisplayScreen(errorScreen);
            errorText.text = "ERROR: BOOK DAMAGED";
            // Captured here because latestInfo is overwritten with this book at the end of the
            // method.
            var previousInfo = latestInfo;
            CreateButton("Go back", () => {
                AudioManager.PlaySFX(clickFmodEvent, null, transform);
                GoBack(previousInfo);
            });
        }
        else {
            DisplayScreen(listScreen);
            titleText.text = info.title;
            if (info.checkedOut) {
                titleText.text += " [CHECKED OUT]";
            }
            for (int i = 0; i < history.customers.Count; i++) {
                CustomerInfo customer = history.customers[i].customer;

                // Customers with hideDate get an empty date, so their button text starts with a
                // space.
                string dateText = "";
                if (!customer.hideDate) {
                    DateTime date = new DateTime(history.customers[i].checkOutYear, history.customers[i].checkOutMonth, history.customers[i].checkOutDay);
                    // The brackets are copied literally around the abbreviated month, the unpadded
                    // day and the two-digit year.
                    dateText = date.ToString("[MMM d, yy]");
                }

                string name = dateText + " " + customer.fullName;
                CreateButton(name, () => {
                    AudioManager.PlaySFX(clickFmodEvent, null, transform);
                    // customer is declared inside the loop, so each button's lambda captures its
                    // own customer.
                    DisplayCustomerHistory(customer);
                });
            }
        }

        latestInfo = info;

        return !history.recordBroken;
    }

    /// <summary>
    /// Takes the tape from TapeManager, moves it to the marker's position and rotation, and enables
    /// its physics through TogglePhysics.
    /// </summary>
    private void RewardSecretTape() {
        HoldableObject tape = TapeManager.Instance.GetDatabaseSecretTape(true);
        tape.transform.position = secretTapePosition.position;
        tape.transform.rotation = secretTapePosition.rotation;
        tape.TogglePhysics(true, true);
        AudioManager.PlaySFX(secretTapeSfx, null, PlayerInputController.Instance.transform);
    }

    /// <summary>
    /// Hides all three screens before showing the requested one, so only that screen is left
    /// active.
    /// </summary>
    public void DisplayScreen(GameObject screen) {
        homeScreen.SetActive(false);
        listScreen.SetActive(false);
        errorScreen.SetActive(false);
        screen.SetActive(true);
    }

    public void DisplayCustomerHistory(CustomerInfo info) {
        Clear();
        DisplayScreen(listScreen);
        // Only customer views show the picture; Clear hides it for every other display.
        profilePicture.gameObject.SetActive(true);
        if (info.customProfilePicture != null) {
            profilePicture.sprite = info.customProfilePicture;
        }
        else {
            profilePicture.sprite = defaultProfilePicture;
        }
        // The books are ordered newest check-out first by SortHistory.
        var history = SortHistory(database.GetCustomerHistory(info), info);
        titleText.text = info.fullName;

        for (int i = 0; i < history.Count; i++) {
            var book = history[i].book;
            // Each book's date comes from the entry that GetCustomerCheckOutInfo returns for this
            // customer.
            var checkOut = history[i].GetCustomerCheckOutInfo(info);
            var bookName = "";
            if (!book.hideDate) {
                DateTime date = new DateTime(checkOut.checkOutYear, checkOut.checkOutMonth, checkOut.checkOutDay);
                bookName = "[" + date.ToString("MMM d, yy") + "] ";
            }
            bookName += book.title;
            if (book.checkedOut) {
                bookName += " (Checked Out)";
            }
            var button = CreateButton(bookName, () => {
                AudioManager.PlaySFX(clickFmodEvent, null, transform);
                DisplayBookHistory(book, false);
            });
            // The book rows get a click action but are made non-interactable, and their background
            // image is switched off.
            button.interactable = false;
            button.image.enabled = false;
        }

        // Taken before latestInfo becomes this customer at the end, so Go back returns to the
        // previous view.
        var previousInfo = latestInfo;

        if (info.secretTape) {
            // Declared before it is assigned so the lambda can refer to its own button.
            Button tapeButton = null;
            tapeButton = CreateButton(secretTapeText, () => {
                // The tape comes once; the button stays but cannot be clicked again.
                tapeButton.interactable = false;
                DisplayScreen(errorScreen);
                errorText.text = "ERROR: UNKNOWN";
                // This is read at click time, when latestInfo is this customer, so this Go back
                // reopens the customer view.
                var previousInfo = latestInfo;
                CreateButton("Go back", () => {
                    AudioManager.PlaySFX(clickFmodEvent, null, transform);
                    GoBack(previousInfo);
                });
                RewardSecretTape();
                AudioManager.PlaySFX(clickFmodEvent, null, transform);
            });
        } else {
            CreateButton("Go back", () => {
                AudioManager.PlaySFX(clickFmodEvent, null, transform);
                GoBack(previousInfo);
            });
        }


        latestInfo = info;
    }

    /// <summary>
    /// Insertion sort by this customer's check-out date, newest first. Each entry goes in before
    /// the first kept entry with an earlier date. Example: dates 3, 7, 5 give [3], then [7, 3],
    /// then [7, 5, 3]. Equal dates never compare as greater, so they keep their input order.
    /// </summary>
    private List<LibraryDatabase.CheckOutHistory> SortHistory(List<LibraryDatabase.CheckOutHistory> history, CustomerInfo customer) {
        List<LibraryDatabase.CheckOutHistory> newHistory = new List<LibraryDatabase.CheckOutHistory>();

        for (int j = 0; j < history.Count; j++) {
            if (newHistory.Count <= 0) {
                newHistory.Add(history[j]);
            }
            else {
                var co = history[j].GetCustomerCheckOutInfo(customer);
                var date = new DateTime(co.checkOutYear, co.checkOutMonth, co.checkOutDay);
                for (int i = 0; i < newHistory.Count; i++) {
                    co = newHistory[i].GetCustomerCheckOutInfo(customer);
                    var date2 = new DateTime(co.checkOutYear, co.checkOutMonth, co.checkOutDay);
                    if (date > date2) {
                        newHistory.Insert(i, history[j]);
                        break;
                    }
                }
            }
            // Appends entries that are no later than every kept entry, which the inner loop never
            // inserts.
            if (!newHistory.Contains(history[j])) {
                newHistory.Add(history[j]);
            }
        }

        return newHistory;
    }

    /// <summary>
    /// Clears latestInfo and stores the search, so a customer opened from here goes back to this
    /// list.
    /// </summary>
    public void DisplaySearchCustomers(string text, List<CustomerInfo> customers) {
        Clear();
        DisplayScreen(listScreen);
        titleText.text = text;
        for (int i = 0; i < customers.Count; i++) {
            var customer = customers[i];
            CreateButton(customer.fullName, () => {
                AudioManager.PlaySFX(clickFmodEvent, null, transform);
                DisplayCustomerHistory(customer);
            });
        }

        // Captured before latestInfo is cleared below, so this Go back returns to what was shown
        // before the search.
        var previousInfo = latestInfo;
        CreateButton("Go back", () => {
            AudioManager.PlaySFX(clickFmodEvent, null, transform);
            GoBack(previousInfo);
        });

        latestInfo = null;
        searchInfo = new SearchInfo() {
            text = text,
            customers = customers
        };
    }

    /// <summary>
    /// A null record rebuilds the last search if there is one; if there is none, nothing happens.
    /// Records are redisplayed through the normal methods, which set latestInfo again, and books
    /// always go back as non-barcode displays.
    /// </summary>
    public void GoBack(HistoryInfo info) {
        if (info != null) {
            if (info is CustomerInfo) {
                CustomerInfo customer = info as CustomerInfo;
                DisplayCustomerHistory(customer);
            }
            if (info is BookInfo) {
                BookInfo book = info as BookInfo;
                DisplayBookHistory(book, false);
            }
        }
        else if (searchInfo != null) {
            DisplaySearchCustomers(searchInfo.text, searchInfo.customers);
        }
    }

    public void SearchClicked() {
        string text = inputField.text;
        var customers = database.SearchForCustomers(text);
        // Results are ordered by first name, then last name.
        var customersOrdered = customers.OrderBy(c => c.firstName).ThenBy(c => c.lastName);
        DisplaySearchCustomers(text, customersOrdered.ToList());
    }

    private Button CreateButton(string text, Action onClick) {
        var button = Instantiate(buttonTemplate.gameObject, buttonsContainer).GetComponent<MenuButton>();
        var buttonComponent = button.gameObject.GetComponent<Button>();
        button.gameObject.SetActive(true);
        button.SetText(text);
        buttonComponent.onClick.AddListener(() => {
            onClick();
        });
        // Tracked so the next Clear destroys it. The returned Button lets callers disable the
        // button.
        buttons.Add(button);
        return buttonComponent;
    }

    private void Clear() {
        // Also empties the search box, so every display change throws away typed text.
        inputField.text = "";
        titleText.text = "";
        for (int i = 0; i < buttons.Count; i++) {
            Destroy(buttons[i].gameObject);
        }
        buttons.Clear();
        profilePicture.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the search box in upper case. The field is rewritten only when the text differs from
    /// its upper-case form.
    /// </summary>
    public void ValidateText(string text) {
        if (text != text.ToUpper()) {
            inputField.text = text.ToUpper();
        }
    }
}
