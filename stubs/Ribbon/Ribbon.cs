// Stand-in for the Office-style ribbon control library (Ribbon, RibbonTab, RibbonPanel, RibbonButton,
// RibbonSeparator, RibbonOrbMenuItem and their enums in namespace System.Windows.Forms), written from
// the members LorvaTor's FormReports and FormExport use: a row of tab headers, the active tab's panels
// below as plain buttons that raise Click; a DropDown-style button opens a menu of its drop-down items.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonOrbStyle { Office_2007, Office_2010, Office_2013, FancyAero, FancyOffice }
    public enum RibbonTheme { Blue }
    public enum RibbonWindowMode { InsideWindow }
    public enum RibbonArrowDirection { Left }
    public enum RibbonButtonStyle { Normal, DropDown }

    /// <summary>A collection that tells its owner of every item added.</summary>
    public class RibbonCollection<T> : Collection<T>
    {
        private readonly Action<T> added;

        internal RibbonCollection(Action<T> added)
        {
            this.added = added;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added(item);
        }
    }

    public class Ribbon : Control
    {
        private readonly FlowLayoutPanel header = new FlowLayoutPanel();
        private readonly FlowLayoutPanel body = new FlowLayoutPanel();
        private readonly Button orb = new Button();
        private readonly Dictionary<RibbonItem, Control> shown = new Dictionary<RibbonItem, Control>();
        private RibbonTab activeTab;
        private RibbonOrbStyle orbStyle = RibbonOrbStyle.Office_2007;
        private bool minimized;
        private Font ribbonTabFont;

        public event EventHandler ActiveTabChanged;

        public Ribbon()
        {
            Tabs = new RibbonCollection<RibbonTab>(TabAdded);
            OrbDropDown = new RibbonOrbDropDown();
            header.Dock = DockStyle.Top;
            header.Height = 26;
            header.WrapContents = false;
            body.Dock = DockStyle.Fill;
            body.WrapContents = false;
            body.Padding = new Padding(4);
            // The orb button shows this fixed text, and OrbImage is only stored, unlike the ribbon
            // library, which paints OrbImage as the orb.
            orb.Text = "\u25CF";
            orb.Width = 30;
            orb.Visible = false;
            orb.Click += delegate
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                foreach (RibbonItem item in OrbDropDown.MenuItems)
                    if (item.Visible) menu.Items.Add(item.MenuItem());
                menu.Show(orb, new Point(0, orb.Height));
            };
            header.Controls.Add(orb);
            Controls.Add(body);
            Controls.Add(header);
            ApplyStyle();
        }

        public RibbonCollection<RibbonTab> Tabs { get; private set; }
        public RibbonOrbDropDown OrbDropDown { get; private set; }
        public Image OrbImage { get; set; }
        /// <summary>
        /// BorderMode, CaptionBarVisible and ThemeColor are only stored and change nothing here,
        /// unlike the ribbon library, where they set the border, the caption bar and the colour
        /// theme; the colours here follow OrbStyle alone.
        /// </summary>
        public RibbonWindowMode BorderMode { get; set; }
        public bool CaptionBarVisible { get; set; }
        public RibbonTheme ThemeColor { get; set; }

        public bool OrbVisible
        {
            get { return orb.Visible; }
            set { orb.Visible = value; }
        }

        public Padding TabsMargin
        {
            get { return header.Padding; }
            set { header.Padding = value; }
        }

        public Font RibbonTabFont
        {
            get { return ribbonTabFont ?? Font; }
            set { ribbonTabFont = value; header.Font = value; }
        }

        /// <summary>A minimized ribbon shows its tab headers only.</summary>
        public bool Minimized
        {
            get { return minimized; }
            set { minimized = value; body.Visible = !value; }
        }

        public RibbonOrbStyle OrbStyle
        {
            get { return orbStyle; }
            set { orbStyle = value; ApplyStyle(); }
        }

        public RibbonTab ActiveTab
        {
            get { return activeTab; }
            set
            {
                if (value == activeTab) return;
                RibbonTab old = activeTab;
                activeTab = value;
                ShowActiveTab();
                if (old != null) old.OnActiveChanged();
                if (value != null) value.OnActiveChanged();
                if (ActiveTabChanged != null) ActiveTabChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Office 2007 draws the ribbon blue, the later styles flat and light.</summary>
        private void ApplyStyle()
        {
            switch (orbStyle)
            {
                case RibbonOrbStyle.Office_2007:
                case RibbonOrbStyle.FancyAero:
                    header.BackColor = Color.FromArgb(191, 219, 255);
                    body.BackColor = Color.FromArgb(218, 233, 255);
                    break;
                case RibbonOrbStyle.Office_2010:
                case RibbonOrbStyle.FancyOffice:
                    header.BackColor = Color.FromArgb(223, 233, 245);
                    body.BackColor = Color.FromArgb(240, 245, 251);
                    break;
                default:
                    header.BackColor = Color.White;
                    body.BackColor = Color.FromArgb(248, 248, 248);
                    break;
            }
        }

        private void TabAdded(RibbonTab tab)
        {
            tab.Owner = this;
            Button button = new Button();
            button.Text = tab.Text;
            button.AutoSize = true;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.Click += delegate { ActiveTab = tab; };
            tab.HeaderButton = button;
            header.Controls.Add(button);
            if (activeTab == null)
                ActiveTab = tab;
            else if (tab == activeTab)
                ShowActiveTab();
        }

        /// <summary>Puts the active tab's panels, with a control for each of their items, in the body.</summary>
        internal void ShowActiveTab()
        {
            body.SuspendLayout();
            body.Controls.Clear();
            foreach (RibbonTab tab in Tabs)
            {
                tab.HeaderButton.Text = tab.Text;
                tab.HeaderButton.Font = new Font(RibbonTabFont, tab == activeTab ? FontStyle.Bold : FontStyle.Regular);
            }
            if (activeTab != null)
            {
                bool first = true;
                foreach (RibbonPanel panel in activeTab.Panels)
                {
                    if (!first) body.Controls.Add(NewSeparator());
                    first = false;
                    foreach (RibbonItem item in panel.Items)
                    {
                        Control control;
                        if (!shown.TryGetValue(item, out control))
                        {
                            control = item is RibbonSeparator ? NewSeparator() : NewButton(item);
                            shown[item] = control;
                        }
                        body.Controls.Add(control);
                        Sync(item);
                    }
                }
            }
            body.ResumeLayout();
        }

        private static Control NewSeparator()
        {
            Label line = new Label();
            line.BorderStyle = BorderStyle.Fixed3D;
            line.Width = 2;
            line.Height = 70;
            return line;
        }

        private Control NewButton(RibbonItem item)
        {
            Button button = new Button();
            button.AutoSize = true;
            button.MinimumSize = new Size(64, 70);
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.Click += delegate { item.ButtonClicked(button); };
            return button;
        }

        /// <summary>Shows an item's current text, image, state and visibility on its control.</summary>
        internal void Sync(RibbonItem item)
        {
            Control control;
            if (!shown.TryGetValue(item, out control)) return;
            Button button = control as Button;
            if (button != null)
            {
                button.Text = item.Text;
                button.Image = item.Image;
                button.Enabled = item.Enabled;
            }
            control.Visible = item.Visible;
        }
    }

    public class RibbonOrbDropDown : Control
    {
        public RibbonOrbDropDown()
        {
            MenuItems = new RibbonCollection<RibbonItem>(delegate { });
        }

        /// <summary>
        /// BorderRoundness is only stored, and the orb menu is a plain context menu, unlike the
        /// ribbon library, which rounds the drop-down's corners by this value.
        /// </summary>
        public int BorderRoundness { get; set; }
        public RibbonCollection<RibbonItem> MenuItems { get; private set; }
    }

    public class RibbonTab : Component
    {
        private string text = "";

        public event EventHandler ActiveChanged;

        public RibbonTab()
        {
            Panels = new RibbonCollection<RibbonPanel>(delegate (RibbonPanel panel)
            {
                panel.Tab = this;
                Changed();
            });
        }

        public RibbonCollection<RibbonPanel> Panels { get; private set; }
        internal Ribbon Owner { get; set; }
        internal Button HeaderButton { get; set; }

        public string Text
        {
            get { return text; }
            set { text = value; Changed(); }
        }

        public bool Active
        {
            get { return Owner != null && Owner.ActiveTab == this; }
        }

        internal void OnActiveChanged()
        {
            if (ActiveChanged != null) ActiveChanged(this, EventArgs.Empty);
        }

        internal void Changed()
        {
            if (Owner != null && Owner.ActiveTab == this) Owner.ShowActiveTab();
            else if (HeaderButton != null) HeaderButton.Text = text;
        }
    }

    public class RibbonPanel : Component
    {
        public RibbonPanel()
        {
            Items = new RibbonCollection<RibbonItem>(delegate (RibbonItem item)
            {
                item.Panel = this;
                if (Tab != null) Tab.Changed();
            });
        }

        public RibbonCollection<RibbonItem> Items { get; private set; }
        /// <summary>
        /// A panel's Text is only stored; panels sit side by side, split by a separator, with no
        /// caption, unlike the ribbon library, which draws the text under the panel.
        /// </summary>
        public string Text { get; set; }
        internal RibbonTab Tab { get; set; }
    }

    public abstract class RibbonItem : Component
    {
        private string text = "";
        private Image image;
        private bool enabled = true;
        private bool visible = true;

        public event EventHandler Click;

        internal RibbonPanel Panel { get; set; }

        public string Text
        {
            get { return text; }
            set { text = value; Changed(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Changed(); }
        }

        /// <summary>
        /// SmallImage is used only by drop-down and orb menu entries, and buttons in the body
        /// always show Image, unlike the ribbon library, which shows SmallImage on buttons drawn at
        /// a smaller size.
        /// </summary>
        public Image SmallImage { get; set; }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        private void Changed()
        {
            Ribbon owner = Panel != null && Panel.Tab != null ? Panel.Tab.Owner : null;
            if (owner != null) owner.Sync(this);
        }

        /// <summary>Raises Click when the item is enabled.</summary>
        public void PerformClick()
        {
            if (enabled && Click != null) Click(this, EventArgs.Empty);
        }

        internal virtual void ButtonClicked(Control button)
        {
            PerformClick();
        }

        /// <summary>The item as an entry of a drop-down menu.</summary>
        internal ToolStripMenuItem MenuItem()
        {
            ToolStripMenuItem entry = new ToolStripMenuItem(text, SmallImage ?? image);
            entry.Enabled = enabled;
            entry.Click += delegate { PerformClick(); };
            return entry;
        }
    }

    public class RibbonButton : RibbonItem
    {
        public RibbonButton()
        {
            DropDownItems = new RibbonCollection<RibbonItem>(delegate { });
        }

        public RibbonCollection<RibbonItem> DropDownItems { get; private set; }
        public RibbonButtonStyle Style { get; set; }
        public RibbonArrowDirection DropDownArrowDirection { get; set; }

        /// <summary>A drop-down button opens the menu of its visible drop-down items; any other raises Click.</summary>
        internal override void ButtonClicked(Control button)
        {
            if (Style != RibbonButtonStyle.DropDown)
            {
                PerformClick();
                return;
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (RibbonItem item in DropDownItems)
                if (item.Visible) menu.Items.Add(item.MenuItem());
            menu.Show(button, new Point(0, button.Height));
        }
    }

    public class RibbonOrbMenuItem : RibbonButton
    {
    }

    public class RibbonSeparator : RibbonItem
    {
    }
}
