using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

using HandyVault.Plugins;

namespace HandyVault
{
    /// <summary>
    /// This comparer orders tree nodes, list rows, cells and plain values for the plugin views.
    /// Every result passes through SortDirection exactly once, so nested calls do not reverse the
    /// direction twice.
    /// </summary>
    public class PluginSorter : IComparer, IComparer<string>, IComparer<int>, IComparer<decimal>, IComparer<IList<byte>>, IComparer<DateTime>, IComparer<IPAddress>, IComparer<TreeNode>, IComparer<IPluginTreeNode>, IComparer<IPluginListRow>, IComparer<PluginCell>
    {
        public PluginSorter()
        {
            // Sorting starts out ascending until a caller changes it.
            Sorting = SortOrder.Ascending;
        }

        /// <summary>
        /// Gets or sets the column numer to use when sorting.
        /// </summary>
        /// <remarks>
        /// This is used only when <see cref="IPluginListRow"/> objects are compared by their cells.
        /// </remarks>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the direction of the sorting.
        /// </summary>
        public SortOrder Sorting { get; set; }

        /// <summary>
        /// Compares two <see cref="DateTime"/> objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(DateTime x, DateTime y)
        {
            return SortDirection(DateTime.Compare(x, y));
        }

        /// <summary>
        /// Compares two <see cref="decimal"/> values by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(decimal x, decimal y)
        {
            // This comparison always yields -1, 0 or 1 before the direction is applied.
            if (x < y)
            {
                return SortDirection(-1);
            }
            else if (x > y)
            {
                return SortDirection(1);
            }
            else
            {
                return SortDirection(0);
            }
        }

        /// <summary>
        /// Compares two <see cref="IList&lt;byte&gt;"/> objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(IList<byte> x, IList<byte> y)
        {
            // In ascending order null sorts before any list, and in descending order after it. The
            // same rule applies to every null check in this class.
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }

            for (int ix = 0, iy = 0; ix < x.Count && iy < y.Count; ix++, iy++)
            {
                if (x[ix] != y[iy])
                {
                    // Bytes widen to int, so the difference lies in -255..255 and cannot overflow.
                    // For [1, 5] and [1, 9] the result is -4 before the direction is applied, not
                    // -1.
                    return SortDirection(x[ix] - y[iy]);
                }
            }

            // When one list is a prefix of the other, the shorter sorts first. For [1, 2] and [1,
            // 2, 3] the result is -1 before the direction is applied.
            return SortDirection(x.Count - y.Count);
        }

        /// <summary>
        /// Compares two <see cref="int"/> values by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(int x, int y)
        {
            return SortDirection(x.CompareTo(y));
        }

        /// <summary>
        /// Compares two <see cref="IPAddress"/> objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(IPAddress x, IPAddress y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }

            // IPv4 addresses yield 4 bytes and IPv6 addresses 16. They are compared byte by byte
            // and then by length, so an IPv4 address that matches the first four bytes of an IPv6
            // one sorts before it.
            return Compare(x.GetAddressBytes(), y.GetAddressBytes());
        }

        public int Compare(IPluginListRow x, IPluginListRow y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }

            // A row's own comparison takes precedence over its cells, so Column is ignored
            // whenever either row implements IComparable<IPluginListRow>.
            var comparableX = x as IComparable<IPluginListRow>;
            if (comparableX != null)
            {
                return SortDirection(comparableX.CompareTo(y));
            }

            var comparableY = y as IComparable<IPluginListRow>;
            if (comparableY != null)
            {
                // Only y can compare itself, so its result for (y, x) is negated to keep the
                // meaning of (x, y).
                return SortDirection(-comparableY.CompareTo(x));
            }

            var xs = x.Cells;
            var ys = y.Cells;
            if (xs == null)
            {
                if (ys == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (ys == null) { return SortDirection(1); }
            }

            // Column must be an index into both rows' cell lists.
            if (Column < xs.Count && Column < ys.Count)
                return Compare(xs[Column], ys[Column]);

            // When Column lies outside either row's cells, the rows count as equal whatever the
            // Sorting direction.
            return 0;
        }

        /// <summary>
        /// Compares two plugin tree nodes.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(IPluginTreeNode x, IPluginTreeNode y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }

            var comparableX = x as IComparable<IPluginTreeNode>;
            if (comparableX != null)
            {
                return SortDirection(comparableX.CompareTo(y));
            }

            var comparableY = y as IComparable<IPluginTreeNode>;
            if (comparableY != null)
            {
                return SortDirection(-comparableY.CompareTo(x));
            }

            // This falls back to text when neither node can compare itself, so numeric, date and
            // address texts still sort by value.
            return Compare(x.Text, y.Text);
        }

        /// <summary>
        /// Compares two objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <remarks>
        /// The generic methods should be used whenever possible as they are faster.
        /// This method is used only when one of the objects is of different type.
        /// </remarks>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(object x, object y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }
            // The checks run from the most specific type to the least. A TreeNode is checked first
            // so that an IPluginTreeNode in its Tag decides the order.
            TreeNode treeX = x as TreeNode;
            TreeNode treeY = y as TreeNode;
            if (treeX != null && treeY != null)
            {
                return Compare(treeX, treeY);
            }

            IPluginTreeNode pluginTreeNodeX = x as IPluginTreeNode;
            IPluginTreeNode pluginTreeNodeY = y as IPluginTreeNode;
            if (pluginTreeNodeX != null && pluginTreeNodeY != null)
            {
                return Compare(pluginTreeNodeX, pluginTreeNodeY);
            }

            IPluginListRow rowX = x as IPluginListRow;
            IPluginListRow rowY = y as IPluginListRow;
            if (rowX != null && rowY != null)
            {
                return Compare(rowX, rowY);
            }

            PluginCell cellX = x as PluginCell;
            PluginCell cellY = y as PluginCell;
            if (cellX != null && cellY != null)
            {
                return Compare(cellX, cellY);
            }

            string stringX = x as string;
            string stringY = y as string;
            if (stringX != null && stringY != null)
            {
                return Compare(stringX, stringY);
            }

            if (x is int && y is int)
            {
                return Compare((int)x, (int)y);
            }

            if (x is decimal && y is decimal)
            {
                return Compare((decimal)x, (decimal)y);
            }

            IList<byte> byteListX = x as IList<byte>;
            IList<byte> byteListY = y as IList<byte>;
            if (byteListX != null && byteListY != null)
            {
                return Compare(byteListX, byteListY);
            }

            if (x is DateTime && y is DateTime)
            {
                return Compare((DateTime)x, (DateTime)y);
            }

            IPAddress ipX = x as IPAddress;
            IPAddress ipY = y as IPAddress;
            if (ipX != null && ipY != null)
            {
                return Compare(ipX, ipY);
            }

            // Pairs of mismatched or unlisted types are compared by their ToString text, which
            // still goes through the numeric, date and address parsing in the string comparison.
            return Compare(x.ToString(), y.ToString());
        }

        /// <summary>
        /// Compares two <see cref="PluginCell"/> objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(PluginCell x, PluginCell y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }

            var comparableX = x as IComparable<PluginCell>;
            if (comparableX != null)
            {
                return SortDirection(comparableX.CompareTo(y));
            }

            var comparableY = y as IComparable<PluginCell>;
            if (comparableY != null)
            {
                return SortDirection(-comparableY.CompareTo(x));
            }

            // Cells that cannot compare themselves are ordered by their text, using the same
            // parsing rules as plain strings.
            return Compare(x.Text, y.Text);
        }

        /// <summary>
        /// Compares two <see cref="string"/> values by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(string x, string y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }

            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }


            decimal numX;
            decimal numY;
            // Both strings must parse for the numeric rule to apply, so "10" and "9" compare as
            // numbers. A number sorts before a string that is not one, so "10", "9" and "1a"
            // order the same whichever pair is compared; dates and then addresses follow the same
            // rule. Numbers are tried before dates, so a string that parses as both is compared as
            // a number. Parsing uses the current culture.
            bool isNumX = decimal.TryParse(x, out numX);
            bool isNumY = decimal.TryParse(y, out numY);
            if (isNumX && isNumY)
            {
                return Compare(numX, numY);
            }
            if (isNumX != isNumY)
            {
                return SortDirection(isNumX ? -1 : 1);
            }

            DateTime dateX;
            DateTime dateY;
            bool isDateX = DateTime.TryParse(x, out dateX);
            bool isDateY = DateTime.TryParse(y, out dateY);
            if (isDateX && isDateY)
            {
                return Compare(dateX, dateY);
            }
            if (isDateX != isDateY)
            {
                return SortDirection(isDateX ? -1 : 1);
            }

            IPAddress ipX;
            IPAddress ipY;
            bool isIpX = IPAddress.TryParse(x, out ipX);
            bool isIpY = IPAddress.TryParse(y, out ipY);
            if (isIpX && isIpY)
            {
                return Compare(ipX, ipY);
            }
            if (isIpX != isIpY)
            {
                return SortDirection(isIpX ? -1 : 1);
            }

            // This is the last resort. It is culture-aware and case-insensitive, so "abc" and
            // "ABC" are equal.
            return SortDirection(string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Compares two <see cref="TreeNode"/> objects by taking the <see cref="Sorting"/> direction into account.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>-1, 0 or 1 based on the comparison result and the <see cref="Sorting"/> setting.</returns>
        public int Compare(TreeNode x, TreeNode y)
        {
            if (x == null)
            {
                if (y == null) { return SortDirection(0); } else { return SortDirection(-1); }
            }
            else
            {
                if (y == null) { return SortDirection(1); }
            }
            // The tags decide the order only when both nodes carry one. Otherwise the node texts
            // are compared.
            var tagX = x.Tag as IPluginTreeNode;
            var tagY = y.Tag as IPluginTreeNode;
            if (tagX != null && tagY != null) 
            {
                return Compare(tagX, tagY);
            }

            return Compare(x.Text, y.Text);
        }

        private int SortDirection(int result)
        {
            switch (Sorting)
            {
                case SortOrder.None:
                    // With no sort direction every pair compares equal, so the comparer imposes no
                    // order at all.
                    return 0;
                case SortOrder.Ascending:
                    return result;
                case SortOrder.Descending:
                    return -result;
                default:
                    // Values outside the enum are treated as ascending.
                    return result;
            }
        }
    }
}
