/*
 * A details list of analysis messages with one row per message, showing its line, level and text,
 * sorted by line number. Warnings use image 0 and errors image 1 of the small image list. Each row
 * keeps its AnalysisMessage in Tag.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using GVM.Properties;
using GVM.Compiler;

namespace GVM.Views
{
    public class MessagesView : ListView
    {
        public MessagesView()
        {
            Columns.Add("Linea", 48, HorizontalAlignment.Left);
            Columns.Add("Nivel", 56);
            Columns.Add("Mensaje", 1024);
            View = View.Details;
            GridLines = true;
            MultiSelect = false;
            FullRowSelect = true;

            ImageList iconos = new ImageList();
            iconos.ImageSize = new Size(14, 11);
            iconos.Images.Add(Resources.Warning);
            iconos.Images.Add(Resources.Error);
            SmallImageList = iconos;

            ListViewItemSorter = new LineComparer();
        }

        public void AppendWarning(AnalysisMessage msg)
        {
            AppendItem(msg, "Warning", 0);
        }

        public void AppendError(AnalysisMessage msg)
        {
            AppendItem(msg, "Error", 1);
        }

        private void AppendItem(AnalysisMessage msg, string nivel, int imageIndex)
        {
            ListViewItem item = new ListViewItem(msg.Line.ToString());
            item.ImageIndex = imageIndex;
            item.SubItems.Add(nivel);
            item.SubItems.Add(msg.Info);
            item.Tag = msg;

            Items.Add(item);
        }
    }

    internal class LineComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            int line1 = int.Parse((x as ListViewItem).Text);
            int line2 = int.Parse((y as ListViewItem).Text);
            return line1 - line2;
        }
    }
}
