/*
 * Builds a library computer scene by hand and plays it through clicks: a LibraryDatabase with
 * checkout records for two books, customer and book ScriptableObjects, a MenuButton template, the
 * computer, a search button and a book scanner. Scanning a held book makes the computer fill
 * buttonsContainer with one row per entry, which Rows and Row read back by label. Customer rows
 * open that customer's history, the search field filters customers, and a customer marked
 * secretTape gets an extra row that unlocks the tape held by TapeManager. Each test calls Scene
 * first, since the fields are assigned only there.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 6-8: the library computer, its book scanner and the database secret tape.</summary>
public class PuzzlesOneComputerJobs : PuzzlesOneTest
{
    /// <summary>
    /// Assigned in Scene and shared by the helpers and tests below.
    /// </summary>
    Computer computer;
    BookScanner scanner;
    BookProp frogs, toads, newts;
    Button search;
    HoldableObject secretTape;

    /// <summary>
    /// Creates the asset, names it and applies the setter; the name is what the scanner logs, as in
    /// "No history found for: Newts".
    /// </summary>
    static T Info<T>(string name, System.Action<T> set) where T : ScriptableObject
    {
        var info = ScriptableObject.CreateInstance<T>();
        info.name = name;
        set(info);
        return info;
    }

    /// <summary>
    /// One checkout entry; Out(john, 1991, 3, 5) is shown by the computer as "[Mar 5, 91]".
    /// </summary>
    static CustomerCheckOutInfo Out(CustomerInfo c, int y, int m, int d) => new() { customer = c, checkOutYear = y, checkOutMonth = m, checkOutDay = d };

    void Scene()
    {
        var john = Info<CustomerInfo>("John", c => { c.firstName = "John"; c.lastName = "Doe"; });
        // Only Jane is marked secretTape, so only her history ends in the DON'T WATCH row.
        var jane = Info<CustomerInfo>("Jane", c => { c.firstName = "Jane"; c.lastName = "Roe"; c.secretTape = true; });
        // Frogs is checked out, which adds "[CHECKED OUT]" to its title and "(Checked Out)" to its
        // rows in customer histories.
        var frogsInfo = Info<BookInfo>("Frogs", b => { b.title = "FROGS"; b.checkedOut = true; });
        var toadsInfo = Info<BookInfo>("Toads", b => b.title = "TOADS");
        var db = ScriptableObject.CreateInstance<LibraryDatabase>();
        // The expected borrower rows for Frogs follow this order: John, then Jane.
        db.checkOutHistory.Add(new() { book = frogsInfo, customers = new() { Out(john, 1991, 3, 5), Out(jane, 1990, 1, 2) } });
        // Toads is marked recordBroken: scanning it gives the damaged-book error, and its row in
        // John's history is shown but not interactable.
        db.checkOutHistory.Add(new() { book = toadsInfo, recordBroken = true, customers = new() { Out(john, 1992, 6, 1) } });

        // The secret tape stays hidden until unlocked; it is SecretTapes[0], matching the
        // DatabaseSecretTapeIndex of 0 checked later.
        secretTape = Holdable<HoldableObject>("SecretTape", new Vector3(5, 0.1f, 5));
        secretTape.gameObject.SetActive(false);
        Make<TapeManager>(setup: t => { t.SecretTapes = new[] { secretTape }; t.SetupEpisode1TapeEvent = Ev("Episode1"); });

        // The rows later found in buttonsContainer are expected to carry a MenuButton with label
        // text and a Button, which is what this inactive template holds.
        var template = Make<Image>("ButtonTemplate").gameObject;
        template.SetActive(false);
        template.AddComponent<Button>();
        var label = Make<TextMeshProUGUI>("Label");
        label.transform.SetParent(template.transform);
        template.AddComponent<MenuButton>().ButtonText = label;
        computer = Make<Computer>(setup: c =>
        {
            c.InteractClickable = Clickable("Monitor", new Vector3(0, 1.6f, 3));
            c.AdditionalInteractClickables = new ClickableObject[0];
            c.CameraZoomTransform = Child(null, "ComputerZoom", new Vector3(0, 1.6f, 2.4f));
            Make<Canvas>().transform.SetParent(c.transform);
            c.database = db;
            // Home starts active while the list and error screens start hidden, so an empty-handed
            // scanner click can be seen to show neither.
            c.homeScreen = new GameObject("Home"); c.listScreen = new GameObject("List"); c.errorScreen = new GameObject("Error");
            c.listScreen.SetActive(false); c.errorScreen.SetActive(false);
            c.titleText = Make<TextMeshProUGUI>("Title"); c.errorText = Make<TextMeshProUGUI>("ErrorText");
            c.inputField = Make<TMP_InputField>("Search");
            c.profilePicture = Make<Image>("Profile");
            c.buttonsContainer = new GameObject("Buttons").transform;
            c.buttonTemplate = template.GetComponent<MenuButton>();
            c.secretTapePosition = Child(null, "SecretTapeSpot", new Vector3(-1, 0.1f, 2));
            c.clickFmodEvent = Sfx("click");
        });
        // The test wires the listeners itself: ValidateText on every edit, which turns typed "jd"
        // into "JD", and SearchClicked on the button.
        computer.inputField.onValueChanged.AddListener(computer.ValidateText);
        search = Make<Button>("SearchButton");
        search.onClick.AddListener(computer.SearchClicked);
        // Success and failure play separate sounds, counted apart by Plays.
        scanner = Make<BookScanner>(setup: s => { s.computer = computer; s.clickable = Clickable("Scanner", new Vector3(-0.4f, 1.6f, 1.5f)); s.scanFmodEvent = Sfx("scan"); s.failScanFmodEvent = Sfx("scanFail"); });
        frogs = Holdable<BookProp>("FrogsBook", new Vector3(0.4f, 1.6f, 1.5f), b => b.info = frogsInfo);
        toads = Holdable<BookProp>("ToadsBook", new Vector3(0.8f, 1.6f, 1.5f), b => b.info = toadsInfo);
        // Newts has no entry in the database, which makes the scan fail.
        newts = Holdable<BookProp>("NewtsBook", new Vector3(1.2f, 1.6f, 1.5f), b => b.info = Info<BookInfo>("Newts", i => i.title = "NEWTS"));
        Ready();
    }

    /// <summary>
    /// Labels of every row in child order, the order the asserts compare against.
    /// </summary>
    string[] Rows() => computer.buttonsContainer.Cast<Transform>().Select(t => t.GetComponent<MenuButton>().ButtonText.text).ToArray();

    /// <summary>
    /// LINQ First throws when no row has the label, so a missing row fails the test at once.
    /// </summary>
    Button Row(string text) => computer.buttonsContainer.Cast<Transform>().First(t => t.GetComponent<MenuButton>().ButtonText.text == text).GetComponent<Button>();

    /// <summary>
    /// One frame lets the click's handler run before anything is checked.
    /// </summary>
    void Press(Button button)
    {
        Engine.ClickUI(button.gameObject);
        Engine.Frame();
    }

    /// <summary>
    /// Empties the hands, picks up the book and clicks the scanner, then runs one frame for the
    /// result.
    /// </summary>
    void Scan(BookProp book)
    {
        ClickNothing();
        Click(book);
        Click(scanner.clickable);
        Engine.Frame();
    }

    [Fact]
    public void ScanningABookListsItsBorrowers()
    {
        Scene();
        Click(scanner.clickable);
        Assert.False(computer.listScreen.activeSelf || computer.errorScreen.activeSelf);

        // A book the database doesn't hold is logged and fails; then, hands empty, the scanner can't be clicked.
        Scan(newts);
        Assert.True(Logged("No history found for: Newts"));
        Assert.Equal(1, Plays("scanFail"));
        ClickNothing();
        Assert.False(scanner.clickable.CanClick);

        Scan(frogs);
        Assert.True(computer.listScreen.activeSelf);
        Assert.Equal("FROGS [CHECKED OUT]", computer.titleText.text);
        // Dates appear as month abbreviation, day and two-digit year: 1990-1-2 becomes "[Jan 2,
        // 90]".
        Assert.Equal(new[] { "[Mar 5, 91] John Doe", "[Jan 2, 90] Jane Roe" }, Rows());
        Assert.Equal(1, Plays("scan"));

        Scan(toads);
        Assert.True(computer.errorScreen.activeSelf && !computer.listScreen.activeSelf);
        Assert.Equal("ERROR: BOOK DAMAGED", computer.errorText.text);
        // The error screen holds a single Go back row.
        Assert.Equal(new[] { "Go back" }, Rows());
        Assert.Equal(2, Plays("scanFail"));
    }

    [Fact]
    public void CustomerHistoryAndSearch()
    {
        Scene();
        Scan(frogs);
        Press(Row("[Mar 5, 91] John Doe"));
        Assert.Equal("John Doe", computer.titleText.text);
        Assert.True(computer.profilePicture.gameObject.activeSelf);
        // A customer history lists each book with its checkout date, marks checked-out books and
        // ends with Go back.
        Assert.Equal(new[] { "[Jun 1, 92] TOADS", "[Mar 5, 91] FROGS (Checked Out)", "Go back" }, Rows());
        Assert.False(Row("[Jun 1, 92] TOADS").interactable);

        Engine.ClickUI(computer.inputField.gameObject);
        // Typing lowercase and running one frame shows the field uppercased by ValidateText.
        Engine.Type("jd");
        Engine.Frame();
        Assert.Equal("JD", computer.inputField.text);
        Press(search);
        // Search results list matching customers, followed by Go back.
        Assert.Equal(new[] { "John Doe", "Go back" }, Rows());
        Engine.ClickUI(computer.inputField.gameObject);
        Engine.Type("ner");
        Engine.Frame();
        Press(search);
        Assert.Equal(new[] { "Jane Roe", "Go back" }, Rows());

        // Nothing typed: no customers.
        Press(search);
        Assert.Equal(new[] { "Go back" }, Rows());
    }

    [Fact]
    public void DontWatchGivesTheDatabaseSecretTape()
    {
        Scene();
        Scan(frogs);
        Press(Row("[Jan 2, 90] Jane Roe"));
        // Jane's history ends with DON'T WATCH and no Go back row.
        Assert.Equal(new[] { "[Jan 2, 90] FROGS (Checked Out)", "DON'T WATCH" }, Rows());

        Press(Row("DON'T WATCH"));
        // Pressing it shows an error and unlocks the tape: the counter becomes 1, the index 0,
        // both are written to the save, the achievement fires and the tape appears at
        // secretTapePosition with physics on.
        Assert.True(computer.errorScreen.activeSelf);
        Assert.Equal("ERROR: UNKNOWN", computer.errorText.text);
        Assert.Equal(1, Data.GetInt("SecretTapesUnlocked"));
        Assert.Equal(0, Data.GetInt("DatabaseSecretTapeIndex"));
        Assert.Contains("\"name\":\"SecretTapesUnlocked\",\"value\":\"1\"", SaveFile);
        Assert.True(Achieved("DATABASE_SECRET_ACHIEVEMENT_1_14"));
        Assert.True(secretTape.gameObject.activeSelf && !secretTape.HeldObjRigidbody.isKinematic);
        Assert.Equal(computer.secretTapePosition.position, secretTape.transform.position);

        // Go back from the error screen shows the customer's list again.
        Press(Row("Go back"));
        Assert.True(computer.listScreen.activeSelf && !computer.errorScreen.activeSelf);
        Assert.Equal("Jane Roe", computer.titleText.text);
    }
}
