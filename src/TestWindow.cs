/*
 * Builds a demo editor window from LANNETEC.OGUI controls. A fill-docked panel holds a horizontal
 * splitter: buttons and twenty labels go in the first half, and a label, a text box and a table go
 * in the second. The controls live in static fields, so every window instance shares them, and
 * OnGUI rebuilds them whenever the canvas is missing or owned by another window. Each OnGUI pass
 * draws the canvas into a region the size of the window. Typing copies the text into the label,
 * "++" stores a random number under the "Test" setting, and the other button reads that setting
 * back into the label.
 */
using UnityEditor;

using UnityEngine;

using LANNETEC;

using LANNETEC.OGUI;



public class TestWindow : EditorWindow

{

    /// <summary>
    /// Static, so its WindowParent tells OnGUI whether these controls were built for the window now
    /// drawing.
    /// </summary>
    private static Panel windowCanvas;

    private static Label lbl;

    private static TextBox tb;

    private static SplitContainer spl;



    public static void ShowWindow()

    {

        EditorWindow.GetWindow(typeof(TestWindow));
    }



    private void PrepareGUI()

    {

        windowCanvas = new Panel();

        windowCanvas.WindowParent = this;

        windowCanvas.Dock = DockStyle.Fill;



        SplitContainer splitter = new SplitContainer(SplitContainer.ModeType.Horizontal);

        splitter.Dock = DockStyle.Fill;

        splitter.Parent = windowCanvas;

        // Gives the first panel 50 percent of the split; that panel is set to scroll, which it
        // needs for the labels added below.
        splitter.SetSize(50.0f, SplitContainer.SizeType.Percentage, SplitContainer.PanelWho.First);

        splitter.GetPanel(SplitContainer.PanelWho.First).SizeMode = LANNETEC.OGUI.Panel.SizeModeType.ScrollBars;



        spl = splitter;



        Button btn = new Button("Dej test");

        btn.Position = new Position(10, 10);

        btn.Parent = splitter.GetPanel(SplitContainer.PanelWho.First);

        btn.OnClick += new Button.OnClickHandler(Btn_OnClick);



        Button btn2 = new Button("++");

        btn2.Position = new Position(10, 40);

        btn2.Parent = splitter.GetPanel(SplitContainer.PanelWho.First);

        btn2.OnClick += new Button.OnClickHandler(Btn2_OnClick);



        lbl = new Label("Unknown");

        lbl.Position = new Position(10, 10);

        lbl.BackgroundColor = Color.cyan;

        splitter.AddToPanel(lbl, SplitContainer.PanelWho.Second);



        tb = new TextBox();

        tb.Position = new Position(10, 40);

        splitter.AddToPanel(tb, SplitContainer.PanelWho.Second);



        tb.OnChange += new TextBox.OnChangeHandler(Tb_OnChange);



        // The labels start at y = 70 and step by 30, so the last one, at i = 19, sits at y = 640.
        for (int i = 0; i < 20; i++)

        {
            Label i_lbl = new Label("Hello world");

            i_lbl.Position = new Position(10.0f, 70.0f + i * 30.0f);

            splitter.AddToPanel(i_lbl, SplitContainer.PanelWho.First);
        }



        // The rows fill the table in different ways: the first fills four cells, the second sets
        // only index 2, and the third appends two values. After those come one "x" row and 20
        // numbered rows. Widths are set for columns 0, 1 and 3 only.
        Table table = new Table();

        table.AddColumns(new string[] { "Test1", "Testing, testing", "Hello World", "Test" });

        table.AddRow(new string[] { "1", "2", "3", "4" });

        table.AddRow();

        table.GetLastRow().SetValue(2, "333");

        table.AddRow();

        table.GetLastRow().AddValue("Added 0");

        table.GetLastRow().AddValue("Added 1");

        table.AddRow(new string[] { "x1", "x2", "x3", "x4" });



        for (int i = 0; i < 20; i++)

        {
            table.AddRow(new string[] { i + "-1", "-2", "-3", "-4" });
        }

        table.Size = new Size(400.0f, 400.0f);

        table.Columns[0].Width = 100.0f;

        table.Columns[1].Width = 200.0f;

        table.Columns[3].Width = 200.0f;

        table.Position = new Position(10, 80);

        table.Parent = splitter.GetPanel(SplitContainer.PanelWho.Second);
    }



    private void Tb_OnChange(object sender)

    {
        lbl.Text = tb.Value;
    }



    private void Btn2_OnClick(object sender)

    {
        // Random.Range with integer bounds excludes the upper bound, so the stored string is a
        // value from 0 to 99.
        Settings.Set("Test", UnityEngine.Random.Range(0, 100).ToString());

        Debug.Log("Height: " + spl.GetPanel(SplitContainer.PanelWho.First).Size.Height.ToString());
    }



    private void Btn_OnClick(object sender)

    {
        // Reads the value stored by the "++" button, passing a second string argument along with
        // the key.
        lbl.Text = Settings.Get("Test", "neexistuje");
    }



    private void OnGUI()

    {

        // The GUI is built lazily on the first OnGUI call, because the static canvas is null until
        // then, and again when the canvas belongs to an earlier, closed window.
        if (windowCanvas == null || windowCanvas.WindowParent != this)
            PrepareGUI();



        // Rebuilt on every pass from the window's current width and height, so the layout follows
        // resizing.
        Region region = new Region(0.0f, 0.0f, this.position.width, this.position.height);



        windowCanvas.Draw(ref region);
    }
}
