// Substituto do DevExpress.XtraNavBar (nenhum registro de pacotes daqui o serve): um menu lateral
// simples, com só os membros que o frmPrincipal usa. Mostra o título de cada grupo com os links
// dos seus itens, e um clique num link dispara o LinkClicked do item.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    /// <summary>
    /// Builds the menu only in EndInit, as a top-down flow of bold group titles with links under
    /// the expanded groups. Unlike DevExpress, BeginInit does nothing here, and groups or items
    /// changed after EndInit stay hidden until it runs again.
    /// </summary>
    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    public class NavBarLinkEventArgs : System.EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link)
        {
            Link = link;
        }

        public NavBarItemLink Link { get; private set; }
    }

    public class NavBarItem
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public Image LargeImage { get; set; }
        public Image SmallImage { get; set; }

        public event NavBarLinkEventHandler LinkClicked;

        internal void OnLinkClicked(NavBarItemLink link)
        {
            if (LinkClicked != null)
                LinkClicked(this, new NavBarLinkEventArgs(link));
        }
    }

    public class NavBarItemLink
    {
        public NavBarItemLink(NavBarItem item)
        {
            Item = item;
        }

        public NavBarItem Item { get; private set; }
    }

    public class NavBarGroup
    {
        public NavBarGroup()
        {
            ItemLinks = new List<NavBarItemLink>();
        }

        public string Caption { get; set; }
        public bool Expanded { get; set; }
        public string Name { get; set; }
        public List<NavBarItemLink> ItemLinks { get; private set; }
    }

    public class OptionsNavPane
    {
        public int ExpandedWidth { get; set; }
    }

    public class NavBarControl : FlowLayoutPanel, ISupportInitialize
    {
        public NavBarControl()
        {
            Groups = new List<NavBarGroup>();
            Items = new List<NavBarItem>();
            OptionsNavPane = new OptionsNavPane();
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
        }

        public NavBarGroup ActiveGroup { get; set; }
        public List<NavBarGroup> Groups { get; private set; }
        public List<NavBarItem> Items { get; private set; }
        public OptionsNavPane OptionsNavPane { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Controls.Clear();
            foreach (var grupo in Groups)
            {
                Controls.Add(new Label { Text = grupo.Caption, AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(3, 8, 3, 3) });
                if (!grupo.Expanded) continue;

                foreach (var link in grupo.ItemLinks)
                {
                    var item = new LinkLabel { Text = link.Item.Caption, AutoSize = true, Margin = new Padding(20, 3, 3, 3) };
                    var itemLink = link;
                    item.LinkClicked += (sender, e) => itemLink.Item.OnLinkClicked(itemLink);
                    Controls.Add(item);
                }
            }
        }
    }
}
