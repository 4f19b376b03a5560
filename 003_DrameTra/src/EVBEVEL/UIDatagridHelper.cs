/*
 * Static helpers that scroll, select, focus and edit rows and cells in a WPF DataGrid and search
 * its visual tree. A virtualized row or cell has no container until it is generated. So the row
 * and cell methods first ask the ItemContainerGenerator, and on null they scroll the item into
 * view and ask once more. GetCell uses FindVisualChild to reach the row's DataGridCellsPresenter,
 * and the select methods use GetCell to focus a cell. The row methods return quietly on a wrong
 * SelectionUnit or index, whereas SelectCellByIndex throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace EVBEVEL
{
    public class UIDatagridHelper
    {
        public static void ScrollDatagridIntoView(DataGrid dataGrid, int rowIndex)
        {
            //Exit if not DataGridSelectionUnit.FullRow
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.FullRow)) return;

            // Valid indexes run from 0 to Items.Count - 1. For an empty grid Count - 1 is -1, so
            // every index returns here.
            if (rowIndex < 0 || rowIndex > dataGrid.Items.Count - 1) return;
            
            object item = dataGrid.Items[rowIndex];
            dataGrid.ScrollIntoView(item);
        }

        public static void SelectRowByIndex(DataGrid dataGrid, int rowIndex)
        {
            //Exit if not DataGridSelectionUnit.FullRow
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.FullRow)) return;

            if (rowIndex < 0 || rowIndex > dataGrid.Items.Count - 1)
            {
                return;
            }

            object item = dataGrid.Items[rowIndex];
            dataGrid.SelectedItem = item;

            // An off-screen row in a virtualized grid has no container yet, so ContainerFromIndex
            // returns null until the row is scrolled into view.
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }
            if (row != null)
            {
                // The cell in column 0 is the one focused and put into edit mode, whichever column
                // was current before.
                DataGridCell cell = GetCell(dataGrid, row, 0);
                if (cell != null)
                {
                    cell.IsSelected = true;
                    cell.Focus();
                    // BeginEdit works on the grid's current cell, so it comes after the cell has
                    // been selected and focused.
                    dataGrid.BeginEdit(); 
                }
            }
        }

        /// <summary>
        /// Reads the typed text during CellEditEnding, before it is committed to the bound item. An
        /// editing element other than a TextBox, such as a CheckBox, gives an empty string.
        /// </summary>
        public static string GetCellValue(DataGridCellEditEndingEventArgs e)
        {
            TextBox textBox = e.EditingElement as TextBox;
            if (textBox != null)
            {
                return textBox.Text;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match of type T. The passed object itself is never tested, and null is returned when
        /// nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    // A row whose template has not been applied has no visual children yet.
                    // ApplyTemplate builds them so the second search can find the presenter.
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        // A virtualized column can leave the cell ungenerated, so the row and
                        // column are scrolled into view and the generator is asked again. Here
                        // column must be a valid index into dataGrid.Columns.
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        public static void SelectRowByIndexWithFocus(DataGrid dataGrid, int rowIndex)
        {
            // Unlike SelectRowByIndex, this method checks neither SelectionUnit nor index, does
            // not set SelectedItem and does not scroll. It acts only on a row whose container
            // already exists.
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, row, 0);
                if (cell != null)
                    cell.Focus();
                
                // BeginEdit runs whenever the row container exists, even if no cell was found to
                // focus.
                dataGrid.BeginEdit();
            }
        }

        public static void SelectCellByIndex(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            // Cell selection requires SelectionUnit Cell. Bad arguments throw here, unlike the row
            // helpers, which simply return.
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to Cell.");

            if (rowIndex < 0 || rowIndex > dataGrid.Items.Count - 1)
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));

            if (columnIndex < 0 || columnIndex > dataGrid.Columns.Count - 1)
                throw new ArgumentException(string.Format("{0} is an invalid column index.", columnIndex));

            // Clearing first leaves the requested cell as the only selected cell once it is added
            // below.
            dataGrid.SelectedCells.Clear();
            
            object item = dataGrid.Items[rowIndex];
            
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }
            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, row, columnIndex);
                if (cell != null)
                {
                    // A DataGridCellInfo built from the cell container identifies that cell for
                    // the SelectedCells collection.
                    DataGridCellInfo dataGridCellInfo = new DataGridCellInfo(cell);
                    dataGrid.SelectedCells.Add(dataGridCellInfo);
                    cell.Focus();
                }
            }
        }

        /// <summary>
        /// Gets the column header, given a column.
        /// </summary>
        /// <param name="column">A given column.</param>
        /// <returns>Header of the column.</returns>
        public static DataGridColumnHeader GetColumnHeaderFromColumn(DataGridColumn column, DataGrid dg)
        {
            // Collects every column header in the grid's visual tree and compares each by
            // reference with the given column. Returns null when no generated header belongs to
            // that column.
            List<DataGridColumnHeader> columnHeaders = GetVisualChildCollection<DataGridColumnHeader>(dg);

            foreach (DataGridColumnHeader columnHeader in columnHeaders)
            {
                if (columnHeader.Column == column)
                {
                    return columnHeader;
                }
            }

            return null;
        }
        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            // A parent that is not a DependencyObject becomes null through the as cast before the
            // recursive overload runs.
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match is added but not searched further, so a T nested inside another T is not
                // collected. Children that do not match are searched recursively.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }
    }
}
