/*
 * MainForm keeps, as fields, a reference to each control and component its window is built from,
 * and frees its owned component container when it is disposed. The fields come in repeated blocks:
 * four group boxes, each with a HighlightRichTextBox preview, a list box, loose text and check
 * boxes and a stack of identical rows; six DragListView lists with column headers; an item area
 * with a tree, a header list and edit panels; and the menu items, buttons, split containers and
 * three editor controls. No field has an initializer, so each stays null until something in the
 * partial class assigns it. Dispose is the only behaviour added here, and StatusLabel is the only
 * public field.
 */
using System.Windows.Forms;
using App.Controls;
using App.Items;

namespace App.Highlighting
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Five TabPage fields exist, but nothing here records which page holds which group box.
		/// That link exists only in the parent-child relationships made when the controls are added
		/// to each page's Controls collection, so check those before moving a group to another
		/// page.
		/// </summary>
		private System.Windows.Forms.TabControl mainTabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		/// <summary>
		/// colorDialog1 is one of two ColorDialog fields; colorDialog2 is declared near the end. A
		/// ColorDialog is a Component, not a Control, so it never becomes a child in the form's
		/// control tree. Disposing the form reaches it only through the components container, and
		/// only if it was added there.
		/// </summary>
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.TabPage tabPage5;
		/// <summary>
		/// Group 1 does not match groups 2 to 4. Besides its list box, preview and check boxes, it
		/// has its own Panel, Button and ComboBox, six loose text boxes instead of three, and 11
		/// rows instead of 12. Code that treats the groups alike cannot assume the same member set
		/// or row count for each.
		/// </summary>
		private System.Windows.Forms.GroupBox group1Box;
		private System.Windows.Forms.Panel group1Panel;
		private System.Windows.Forms.Button group1Button;
		private System.Windows.Forms.ComboBox group1ComboBox;
		private System.Windows.Forms.ListBox group1ListBox;
		/// <summary>
		/// group1TextBox1 to group1TextBox3 are declared here, and group1TextBox4 to group1TextBox6
		/// come after the preview and the fifth and sixth check boxes. The numbering runs across
		/// both runs, but declaration order has no effect on where the boxes appear.
		/// </summary>
		private System.Windows.Forms.TextBox group1TextBox1;
		private System.Windows.Forms.TextBox group1TextBox2;
		private System.Windows.Forms.TextBox group1TextBox3;
		private System.Windows.Forms.CheckBox group1CheckBox1;
		private System.Windows.Forms.CheckBox group1CheckBox2;
		private System.Windows.Forms.CheckBox group1CheckBox3;
		private System.Windows.Forms.CheckBox group1CheckBox4;
		/// <summary>
		/// group1Preview is the first of four HighlightRichTextBox fields, one per group box, named
		/// group1Preview to group4Preview. Its rendering comes from the HighlightRichTextBox class,
		/// not from anything in this form.
		/// </summary>
		private HighlightRichTextBox group1Preview;
		/// <summary>
		/// group1CheckBox5 and group1CheckBox6 sit apart from CheckBox1 to 4. Field declaration
		/// order does not affect layout, tab order or z-order. Those come from the controls'
		/// Location, TabIndex and the order in which they are added to a parent.
		/// </summary>
		private System.Windows.Forms.CheckBox group1CheckBox5;
		private System.Windows.Forms.CheckBox group1CheckBox6;
		private System.Windows.Forms.TextBox group1TextBox4;
		private System.Windows.Forms.TextBox group1TextBox5;
		private System.Windows.Forms.TextBox group1TextBox6;
		/// <summary>
		/// Each row is a block of six fields with one naming scheme: a Panel, TextBox1, TextBox2,
		/// TextBox3, a Button and a ComboBox, all prefixed groupNRowM. Group 1 runs from Row1 to
		/// Row11, so its rows take 11 × 6 = 66 fields. Adding a row means declaring all six with
		/// the next row number so the scheme stays unbroken.
		/// </summary>
		private System.Windows.Forms.Panel group1Row1Panel;
		private System.Windows.Forms.TextBox group1Row1TextBox1;
		private System.Windows.Forms.TextBox group1Row1TextBox2;
		private System.Windows.Forms.TextBox group1Row1TextBox3;
		private System.Windows.Forms.Button group1Row1Button;
		private System.Windows.Forms.ComboBox group1Row1ComboBox;
		private System.Windows.Forms.Panel group1Row2Panel;
		private System.Windows.Forms.TextBox group1Row2TextBox1;
		private System.Windows.Forms.TextBox group1Row2TextBox2;
		private System.Windows.Forms.TextBox group1Row2TextBox3;
		private System.Windows.Forms.Button group1Row2Button;
		private System.Windows.Forms.ComboBox group1Row2ComboBox;
		private System.Windows.Forms.Panel group1Row3Panel;
		private System.Windows.Forms.TextBox group1Row3TextBox1;
		private System.Windows.Forms.TextBox group1Row3TextBox2;
		private System.Windows.Forms.TextBox group1Row3TextBox3;
		private System.Windows.Forms.Button group1Row3Button;
		private System.Windows.Forms.ComboBox group1Row3ComboBox;
		private System.Windows.Forms.Panel group1Row4Panel;
		private System.Windows.Forms.TextBox group1Row4TextBox1;
		private System.Windows.Forms.TextBox group1Row4TextBox2;
		private System.Windows.Forms.TextBox group1Row4TextBox3;
		private System.Windows.Forms.Button group1Row4Button;
		private System.Windows.Forms.ComboBox group1Row4ComboBox;
		private System.Windows.Forms.Panel group1Row5Panel;
		private System.Windows.Forms.TextBox group1Row5TextBox1;
		private System.Windows.Forms.TextBox group1Row5TextBox2;
		private System.Windows.Forms.TextBox group1Row5TextBox3;
		private System.Windows.Forms.Button group1Row5Button;
		private System.Windows.Forms.ComboBox group1Row5ComboBox;
		private System.Windows.Forms.Panel group1Row6Panel;
		private System.Windows.Forms.TextBox group1Row6TextBox1;
		private System.Windows.Forms.TextBox group1Row6TextBox2;
		private System.Windows.Forms.TextBox group1Row6TextBox3;
		private System.Windows.Forms.Button group1Row6Button;
		private System.Windows.Forms.ComboBox group1Row6ComboBox;
		private System.Windows.Forms.Panel group1Row7Panel;
		private System.Windows.Forms.TextBox group1Row7TextBox1;
		private System.Windows.Forms.TextBox group1Row7TextBox2;
		private System.Windows.Forms.TextBox group1Row7TextBox3;
		private System.Windows.Forms.Button group1Row7Button;
		private System.Windows.Forms.ComboBox group1Row7ComboBox;
		private System.Windows.Forms.Panel group1Row8Panel;
		private System.Windows.Forms.TextBox group1Row8TextBox1;
		private System.Windows.Forms.TextBox group1Row8TextBox2;
		private System.Windows.Forms.TextBox group1Row8TextBox3;
		private System.Windows.Forms.Button group1Row8Button;
		private System.Windows.Forms.ComboBox group1Row8ComboBox;
		private System.Windows.Forms.Panel group1Row9Panel;
		private System.Windows.Forms.TextBox group1Row9TextBox1;
		private System.Windows.Forms.TextBox group1Row9TextBox2;
		private System.Windows.Forms.TextBox group1Row9TextBox3;
		private System.Windows.Forms.Button group1Row9Button;
		private System.Windows.Forms.ComboBox group1Row9ComboBox;
		private System.Windows.Forms.Panel group1Row10Panel;
		private System.Windows.Forms.TextBox group1Row10TextBox1;
		private System.Windows.Forms.TextBox group1Row10TextBox2;
		private System.Windows.Forms.TextBox group1Row10TextBox3;
		private System.Windows.Forms.Button group1Row10Button;
		private System.Windows.Forms.ComboBox group1Row10ComboBox;
		private System.Windows.Forms.Panel group1Row11Panel;
		private System.Windows.Forms.TextBox group1Row11TextBox1;
		private System.Windows.Forms.TextBox group1Row11TextBox2;
		private System.Windows.Forms.TextBox group1Row11TextBox3;
		private System.Windows.Forms.Button group1Row11Button;
		private System.Windows.Forms.ComboBox group1Row11ComboBox;
		/// <summary>
		/// columnHeader1 to columnHeader7 are interleaved with the six DragListView fields. A
		/// ColumnHeader belongs to whichever ListView's Columns collection it is added to, so these
		/// declarations alone do not show which header goes with which list.
		/// </summary>
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>
		/// dragListView1 to dragListView6 all share the DragListView type. Whatever it adds over a
		/// plain ListView is defined in that class, so changing it affects all six lists at once.
		/// </summary>
		private DragListView dragListView1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private DragListView dragListView2;
		private DragListView dragListView3;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private DragListView dragListView4;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private DragListView dragListView5;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private DragListView dragListView6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		/// <summary>
		/// Groups 2, 3 and 4 share one skeleton: a GroupBox, a preview, 12 rows of six fields each,
		/// then a list box and three text boxes. Groups 2 and 3 then add six check boxes, while
		/// group 4 adds one check box and two more text boxes.
		/// </summary>
		private System.Windows.Forms.GroupBox group2Box;
		private HighlightRichTextBox group2Preview;
		/// <summary>
		/// Group 2 rows are numbered Row1 to Row12 with the same six-field block as group 1, so 12
		/// × 6 = 72 fields belong to the rows alone.
		/// </summary>
		private System.Windows.Forms.Panel group2Row1Panel;
		private System.Windows.Forms.TextBox group2Row1TextBox1;
		private System.Windows.Forms.TextBox group2Row1TextBox2;
		private System.Windows.Forms.TextBox group2Row1TextBox3;
		private System.Windows.Forms.Button group2Row1Button;
		private System.Windows.Forms.ComboBox group2Row1ComboBox;
		private System.Windows.Forms.Panel group2Row2Panel;
		private System.Windows.Forms.TextBox group2Row2TextBox1;
		private System.Windows.Forms.TextBox group2Row2TextBox2;
		private System.Windows.Forms.TextBox group2Row2TextBox3;
		private System.Windows.Forms.Button group2Row2Button;
		private System.Windows.Forms.ComboBox group2Row2ComboBox;
		private System.Windows.Forms.Panel group2Row3Panel;
		private System.Windows.Forms.TextBox group2Row3TextBox1;
		private System.Windows.Forms.TextBox group2Row3TextBox2;
		private System.Windows.Forms.TextBox group2Row3TextBox3;
		private System.Windows.Forms.Button group2Row3Button;
		private System.Windows.Forms.ComboBox group2Row3ComboBox;
		private System.Windows.Forms.Panel group2Row4Panel;
		private System.Windows.Forms.TextBox group2Row4TextBox1;
		private System.Windows.Forms.TextBox group2Row4TextBox2;
		private System.Windows.Forms.TextBox group2Row4TextBox3;
		private System.Windows.Forms.Button group2Row4Button;
		private System.Windows.Forms.ComboBox group2Row4ComboBox;
		private System.Windows.Forms.Panel group2Row5Panel;
		private System.Windows.Forms.TextBox group2Row5TextBox1;
		private System.Windows.Forms.TextBox group2Row5TextBox2;
		private System.Windows.Forms.TextBox group2Row5TextBox3;
		private System.Windows.Forms.Button group2Row5Button;
		private System.Windows.Forms.ComboBox group2Row5ComboBox;
		private System.Windows.Forms.Panel group2Row6Panel;
		private System.Windows.Forms.TextBox group2Row6TextBox1;
		private System.Windows.Forms.TextBox group2Row6TextBox2;
		private System.Windows.Forms.TextBox group2Row6TextBox3;
		private System.Windows.Forms.Button group2Row6Button;
		private System.Windows.Forms.ComboBox group2Row6ComboBox;
		private System.Windows.Forms.Panel group2Row7Panel;
		private System.Windows.Forms.TextBox group2Row7TextBox1;
		private System.Windows.Forms.TextBox group2Row7TextBox2;
		private System.Windows.Forms.TextBox group2Row7TextBox3;
		private System.Windows.Forms.Button group2Row7Button;
		private System.Windows.Forms.ComboBox group2Row7ComboBox;
		private System.Windows.Forms.Panel group2Row8Panel;
		private System.Windows.Forms.TextBox group2Row8TextBox1;
		private System.Windows.Forms.TextBox group2Row8TextBox2;
		private System.Windows.Forms.TextBox group2Row8TextBox3;
		private System.Windows.Forms.Button group2Row8Button;
		private System.Windows.Forms.ComboBox group2Row8ComboBox;
		private System.Windows.Forms.Panel group2Row9Panel;
		private System.Windows.Forms.TextBox group2Row9TextBox1;
		private System.Windows.Forms.TextBox group2Row9TextBox2;
		private System.Windows.Forms.TextBox group2Row9TextBox3;
		private System.Windows.Forms.Button group2Row9Button;
		private System.Windows.Forms.ComboBox group2Row9ComboBox;
		private System.Windows.Forms.Panel group2Row10Panel;
		private System.Windows.Forms.TextBox group2Row10TextBox1;
		private System.Windows.Forms.TextBox group2Row10TextBox2;
		private System.Windows.Forms.TextBox group2Row10TextBox3;
		private System.Windows.Forms.Button group2Row10Button;
		private System.Windows.Forms.ComboBox group2Row10ComboBox;
		private System.Windows.Forms.Panel group2Row11Panel;
		private System.Windows.Forms.TextBox group2Row11TextBox1;
		private System.Windows.Forms.TextBox group2Row11TextBox2;
		private System.Windows.Forms.TextBox group2Row11TextBox3;
		private System.Windows.Forms.Button group2Row11Button;
		private System.Windows.Forms.ComboBox group2Row11ComboBox;
		private System.Windows.Forms.Panel group2Row12Panel;
		private System.Windows.Forms.TextBox group2Row12TextBox1;
		private System.Windows.Forms.TextBox group2Row12TextBox2;
		private System.Windows.Forms.TextBox group2Row12TextBox3;
		private System.Windows.Forms.Button group2Row12Button;
		private System.Windows.Forms.ComboBox group2Row12ComboBox;
		/// <summary>
		/// In groups 2 to 4 the per-group list box, text boxes and check boxes are declared after
		/// the rows. In group 1 they come before. Only the declaration position differs, not how
		/// the controls are reached.
		/// </summary>
		private System.Windows.Forms.ListBox group2ListBox;
		private System.Windows.Forms.TextBox group2TextBox1;
		private System.Windows.Forms.TextBox group2TextBox2;
		private System.Windows.Forms.TextBox group2TextBox3;
		private System.Windows.Forms.CheckBox group2CheckBox1;
		private System.Windows.Forms.CheckBox group2CheckBox2;
		private System.Windows.Forms.CheckBox group2CheckBox3;
		private System.Windows.Forms.CheckBox group2CheckBox4;
		private System.Windows.Forms.CheckBox group2CheckBox5;
		private System.Windows.Forms.CheckBox group2CheckBox6;
		/// <summary>
		/// Group 3 has exactly the same member set as group 2, with names that differ only in the
		/// group number. A change to the shape of one must be repeated in the other if the two are
		/// to stay alike.
		/// </summary>
		private System.Windows.Forms.GroupBox group3Box;
		private HighlightRichTextBox group3Preview;
		private System.Windows.Forms.Panel group3Row1Panel;
		private System.Windows.Forms.TextBox group3Row1TextBox1;
		private System.Windows.Forms.TextBox group3Row1TextBox2;
		private System.Windows.Forms.TextBox group3Row1TextBox3;
		private System.Windows.Forms.Button group3Row1Button;
		private System.Windows.Forms.ComboBox group3Row1ComboBox;
		private System.Windows.Forms.Panel group3Row2Panel;
		private System.Windows.Forms.TextBox group3Row2TextBox1;
		private System.Windows.Forms.TextBox group3Row2TextBox2;
		private System.Windows.Forms.TextBox group3Row2TextBox3;
		private System.Windows.Forms.Button group3Row2Button;
		private System.Windows.Forms.ComboBox group3Row2ComboBox;
		private System.Windows.Forms.Panel group3Row3Panel;
		private System.Windows.Forms.TextBox group3Row3TextBox1;
		private System.Windows.Forms.TextBox group3Row3TextBox2;
		private System.Windows.Forms.TextBox group3Row3TextBox3;
		private System.Windows.Forms.Button group3Row3Button;
		private System.Windows.Forms.ComboBox group3Row3ComboBox;
		private System.Windows.Forms.Panel group3Row4Panel;
		private System.Windows.Forms.TextBox group3Row4TextBox1;
		private System.Windows.Forms.TextBox group3Row4TextBox2;
		private System.Windows.Forms.TextBox group3Row4TextBox3;
		private System.Windows.Forms.Button group3Row4Button;
		private System.Windows.Forms.ComboBox group3Row4ComboBox;
		private System.Windows.Forms.Panel group3Row5Panel;
		private System.Windows.Forms.TextBox group3Row5TextBox1;
		private System.Windows.Forms.TextBox group3Row5TextBox2;
		private System.Windows.Forms.TextBox group3Row5TextBox3;
		private System.Windows.Forms.Button group3Row5Button;
		private System.Windows.Forms.ComboBox group3Row5ComboBox;
		private System.Windows.Forms.Panel group3Row6Panel;
		private System.Windows.Forms.TextBox group3Row6TextBox1;
		private System.Windows.Forms.TextBox group3Row6TextBox2;
		private System.Windows.Forms.TextBox group3Row6TextBox3;
		private System.Windows.Forms.Button group3Row6Button;
		private System.Windows.Forms.ComboBox group3Row6ComboBox;
		private System.Windows.Forms.Panel group3Row7Panel;
		private System.Windows.Forms.TextBox group3Row7TextBox1;
		private System.Windows.Forms.TextBox group3Row7TextBox2;
		private System.Windows.Forms.TextBox group3Row7TextBox3;
		private System.Windows.Forms.Button group3Row7Button;
		private System.Windows.Forms.ComboBox group3Row7ComboBox;
		private System.Windows.Forms.Panel group3Row8Panel;
		private System.Windows.Forms.TextBox group3Row8TextBox1;
		private System.Windows.Forms.TextBox group3Row8TextBox2;
		private System.Windows.Forms.TextBox group3Row8TextBox3;
		private System.Windows.Forms.Button group3Row8Button;
		private System.Windows.Forms.ComboBox group3Row8ComboBox;
		private System.Windows.Forms.Panel group3Row9Panel;
		private System.Windows.Forms.TextBox group3Row9TextBox1;
		private System.Windows.Forms.TextBox group3Row9TextBox2;
		private System.Windows.Forms.TextBox group3Row9TextBox3;
		private System.Windows.Forms.Button group3Row9Button;
		private System.Windows.Forms.ComboBox group3Row9ComboBox;
		private System.Windows.Forms.Panel group3Row10Panel;
		private System.Windows.Forms.TextBox group3Row10TextBox1;
		private System.Windows.Forms.TextBox group3Row10TextBox2;
		private System.Windows.Forms.TextBox group3Row10TextBox3;
		private System.Windows.Forms.Button group3Row10Button;
		private System.Windows.Forms.ComboBox group3Row10ComboBox;
		private System.Windows.Forms.Panel group3Row11Panel;
		private System.Windows.Forms.TextBox group3Row11TextBox1;
		private System.Windows.Forms.TextBox group3Row11TextBox2;
		private System.Windows.Forms.TextBox group3Row11TextBox3;
		private System.Windows.Forms.Button group3Row11Button;
		private System.Windows.Forms.ComboBox group3Row11ComboBox;
		private System.Windows.Forms.Panel group3Row12Panel;
		private System.Windows.Forms.TextBox group3Row12TextBox1;
		private System.Windows.Forms.TextBox group3Row12TextBox2;
		private System.Windows.Forms.TextBox group3Row12TextBox3;
		private System.Windows.Forms.Button group3Row12Button;
		private System.Windows.Forms.ComboBox group3Row12ComboBox;
		private System.Windows.Forms.ListBox group3ListBox;
		private System.Windows.Forms.TextBox group3TextBox1;
		private System.Windows.Forms.TextBox group3TextBox2;
		private System.Windows.Forms.TextBox group3TextBox3;
		private System.Windows.Forms.CheckBox group3CheckBox1;
		private System.Windows.Forms.CheckBox group3CheckBox2;
		private System.Windows.Forms.CheckBox group3CheckBox3;
		private System.Windows.Forms.CheckBox group3CheckBox4;
		private System.Windows.Forms.CheckBox group3CheckBox5;
		private System.Windows.Forms.CheckBox group3CheckBox6;
		/// <summary>
		/// Group 4 keeps the 12-row block of groups 2 and 3 but not their six check boxes.
		/// </summary>
		private System.Windows.Forms.GroupBox group4Box;
		private HighlightRichTextBox group4Preview;
		private System.Windows.Forms.Panel group4Row1Panel;
		private System.Windows.Forms.TextBox group4Row1TextBox1;
		private System.Windows.Forms.TextBox group4Row1TextBox2;
		private System.Windows.Forms.TextBox group4Row1TextBox3;
		private System.Windows.Forms.Button group4Row1Button;
		private System.Windows.Forms.ComboBox group4Row1ComboBox;
		private System.Windows.Forms.Panel group4Row2Panel;
		private System.Windows.Forms.TextBox group4Row2TextBox1;
		private System.Windows.Forms.TextBox group4Row2TextBox2;
		private System.Windows.Forms.TextBox group4Row2TextBox3;
		private System.Windows.Forms.Button group4Row2Button;
		private System.Windows.Forms.ComboBox group4Row2ComboBox;
		private System.Windows.Forms.Panel group4Row3Panel;
		private System.Windows.Forms.TextBox group4Row3TextBox1;
		private System.Windows.Forms.TextBox group4Row3TextBox2;
		private System.Windows.Forms.TextBox group4Row3TextBox3;
		private System.Windows.Forms.Button group4Row3Button;
		private System.Windows.Forms.ComboBox group4Row3ComboBox;
		private System.Windows.Forms.Panel group4Row4Panel;
		private System.Windows.Forms.TextBox group4Row4TextBox1;
		private System.Windows.Forms.TextBox group4Row4TextBox2;
		private System.Windows.Forms.TextBox group4Row4TextBox3;
		private System.Windows.Forms.Button group4Row4Button;
		private System.Windows.Forms.ComboBox group4Row4ComboBox;
		private System.Windows.Forms.Panel group4Row5Panel;
		private System.Windows.Forms.TextBox group4Row5TextBox1;
		private System.Windows.Forms.TextBox group4Row5TextBox2;
		private System.Windows.Forms.TextBox group4Row5TextBox3;
		private System.Windows.Forms.Button group4Row5Button;
		private System.Windows.Forms.ComboBox group4Row5ComboBox;
		private System.Windows.Forms.Panel group4Row6Panel;
		private System.Windows.Forms.TextBox group4Row6TextBox1;
		private System.Windows.Forms.TextBox group4Row6TextBox2;
		private System.Windows.Forms.TextBox group4Row6TextBox3;
		private System.Windows.Forms.Button group4Row6Button;
		private System.Windows.Forms.ComboBox group4Row6ComboBox;
		private System.Windows.Forms.Panel group4Row7Panel;
		private System.Windows.Forms.TextBox group4Row7TextBox1;
		private System.Windows.Forms.TextBox group4Row7TextBox2;
		private System.Windows.Forms.TextBox group4Row7TextBox3;
		private System.Windows.Forms.Button group4Row7Button;
		private System.Windows.Forms.ComboBox group4Row7ComboBox;
		private System.Windows.Forms.Panel group4Row8Panel;
		private System.Windows.Forms.TextBox group4Row8TextBox1;
		private System.Windows.Forms.TextBox group4Row8TextBox2;
		private System.Windows.Forms.TextBox group4Row8TextBox3;
		private System.Windows.Forms.Button group4Row8Button;
		private System.Windows.Forms.ComboBox group4Row8ComboBox;
		private System.Windows.Forms.Panel group4Row9Panel;
		private System.Windows.Forms.TextBox group4Row9TextBox1;
		private System.Windows.Forms.TextBox group4Row9TextBox2;
		private System.Windows.Forms.TextBox group4Row9TextBox3;
		private System.Windows.Forms.Button group4Row9Button;
		private System.Windows.Forms.ComboBox group4Row9ComboBox;
		private System.Windows.Forms.Panel group4Row10Panel;
		private System.Windows.Forms.TextBox group4Row10TextBox1;
		private System.Windows.Forms.TextBox group4Row10TextBox2;
		private System.Windows.Forms.TextBox group4Row10TextBox3;
		private System.Windows.Forms.Button group4Row10Button;
		private System.Windows.Forms.ComboBox group4Row10ComboBox;
		private System.Windows.Forms.Panel group4Row11Panel;
		private System.Windows.Forms.TextBox group4Row11TextBox1;
		private System.Windows.Forms.TextBox group4Row11TextBox2;
		private System.Windows.Forms.TextBox group4Row11TextBox3;
		private System.Windows.Forms.Button group4Row11Button;
		private System.Windows.Forms.ComboBox group4Row11ComboBox;
		private System.Windows.Forms.Panel group4Row12Panel;
		private System.Windows.Forms.TextBox group4Row12TextBox1;
		private System.Windows.Forms.TextBox group4Row12TextBox2;
		private System.Windows.Forms.TextBox group4Row12TextBox3;
		private System.Windows.Forms.Button group4Row12Button;
		private System.Windows.Forms.ComboBox group4Row12ComboBox;
		/// <summary>
		/// After its rows, group 4 has a list box, group4TextBox1 to group4TextBox3, a single check
		/// box, then group4TextBox4 and group4TextBox5. That gives it five loose text boxes,
		/// against three in groups 2 and 3 and six in group 1.
		/// </summary>
		private System.Windows.Forms.ListBox group4ListBox;
		private System.Windows.Forms.TextBox group4TextBox1;
		private System.Windows.Forms.TextBox group4TextBox2;
		private System.Windows.Forms.TextBox group4TextBox3;
		private System.Windows.Forms.CheckBox group4CheckBox1;
		private System.Windows.Forms.TextBox group4TextBox4;
		private System.Windows.Forms.TextBox group4TextBox5;
		/// <summary>
		/// The item area is its own GroupBox, with three text boxes, a DragTreeView, two combo
		/// boxes and a HeaderListView. columnHeader8 to columnHeader10 continue the numbering used
		/// by the drag lists' headers.
		/// </summary>
		private System.Windows.Forms.GroupBox itemGroupBox;
		private System.Windows.Forms.TextBox itemTextBox1;
		private System.Windows.Forms.TextBox itemTextBox2;
		private System.Windows.Forms.TextBox itemTextBox3;
		/// <summary>
		/// itemTreeView is a DragTreeView and itemListView a HeaderListView. Both are custom types,
		/// so what they offer beyond TreeView and ListView is reachable only through these declared
		/// types.
		/// </summary>
		private DragTreeView itemTreeView;
		private System.Windows.Forms.ComboBox itemComboBox1;
		private System.Windows.Forms.ComboBox itemComboBox2;
		private HeaderListView itemListView;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		/// <summary>
		/// button1 to button3 and button4 to button6 are declared in two separate runs, with the
		/// status label, split containers and menu between them. The numbers say nothing about
		/// where each button sits or what it triggers.
		/// </summary>
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		/// <summary>
		/// StatusLabel is the only public field and the only one in Pascal case. Code outside
		/// MainForm can reach it, and members such as its Text, directly through a MainForm
		/// reference. Renaming it or reducing its access breaks such callers at compile time, while
		/// the private fields can change without affecting code outside this class.
		/// </summary>
		public System.Windows.Forms.Label StatusLabel;
		/// <summary>
		/// splitContainer1 and splitContainer2 each own two SplitterPanel children. Controls placed
		/// in a split container become children of those panels rather than of the form, which
		/// matters when code walks a Controls collection looking for them.
		/// </summary>
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// menuItem1 to menuItem9 and the two separators are ToolStripItems. They live in a
		/// ToolStrip's Items collection or a drop-down's, never in a Controls collection. The menu
		/// shows them in the order they are added to their parent, not the order they are declared
		/// here.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem menuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuItem2;
		private System.Windows.Forms.ToolStripMenuItem menuItem3;
		private System.Windows.Forms.ToolStripMenuItem menuItem4;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button6;
		/// <summary>
		/// menuSeparator1 and menuSeparator2 split the numbered menu items into runs: items 1 to 4,
		/// then the first separator, items 5 to 7, the second separator, and items 8 and 9.
		/// Removing a separator does not renumber the items.
		/// </summary>
		private System.Windows.Forms.ToolStripSeparator menuSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuItem5;
		private System.Windows.Forms.ToolStripMenuItem menuItem6;
		private System.Windows.Forms.ToolStripMenuItem menuItem7;
		private System.Windows.Forms.ToolStripSeparator menuSeparator2;
		private System.Windows.Forms.ToolStripMenuItem menuItem8;
		private System.Windows.Forms.ToolStripMenuItem menuItem9;
		/// <summary>
		/// colorDialog2 is a second ColorDialog instance. Each instance keeps its own Color and
		/// CustomColors between ShowDialog calls, so a colour chosen in one dialog does not preset
		/// the other.
		/// </summary>
		private System.Windows.Forms.ColorDialog colorDialog2;
		/// <summary>
		/// itemEditPanel1 and itemEditPanel2 are two instances of the same ItemEditPanel type. Any
		/// state that type keeps is held separately in each, so changing one panel does not change
		/// the other.
		/// </summary>
		private ItemEditPanel itemEditPanel1;
		private ItemEditPanel itemEditPanel2;
		/// <summary>
		/// constantEditor, classEditor and oscillatorEditor each appear once and have distinct
		/// types. Their behaviour comes from their own classes; this file only holds the
		/// references.
		/// </summary>
		private ConstantEditor constantEditor;
		private ClassEditor classEditor;
		private OscillatorEditor oscillatorEditor;
		/// <summary>
		/// components is the container for non-control components the form owns. Nothing in this
		/// file assigns it, so it can be null, which is why Dispose checks it first.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Dispose follows the standard pattern: disposing is true for an explicit Dispose call and
		/// false on the finalizer path. The container is disposed only when disposing is true and
		/// components is not null, because on the finalizer path other managed objects may already
		/// be finalized. base.Dispose(disposing) runs in every case, and for a Form it releases the
		/// window handle and disposes child controls. Controls held in these fields therefore need
		/// no separate disposal here.
		/// </summary>
		protected override void Dispose(bool disposing) { if(disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }
	}
}
