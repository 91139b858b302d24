/*
 * Compares two lists of XApp entries by item name, marks each entry by setting its remarkColor,
 * and shows the result in the window's grid. UpdateGridData takes both lists and sorts each entry
 * of the first into a same-value, different-value or missing-from-second bucket. It then collects
 * the entries of the second list whose names are absent from the first. Only the different-value
 * bucket is bound to the DataList view source, so the grid shows just the items whose values
 * differ.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace PelviRen.Calleno
{
    /// <summary>
    /// Interaction logic for XAppCompareWindow.xaml
    /// </summary>
    /// 
    public partial class XAppCompareWindow : Window
    {
        public List<XApp.XAppData> xAppList1 = new List<XApp.XAppData>();
        public List<XApp.XAppData> xAppList2 = new List<XApp.XAppData>();
        /// <summary>
        /// Result buckets that UpdateGridData appends to; nothing in this class empties them
        /// between calls.
        /// </summary>
        List<XApp.XAppData> Same = new List<XApp.XAppData>();
        List<XApp.XAppData> Different = new List<XApp.XAppData>();
        List<XApp.XAppData> Missing = new List<XApp.XAppData>();
        List<XApp.XAppData> Added = new List<XApp.XAppData>();

        public XAppCompareWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matching is by itemName, and the first entry in xAppList2 with that name wins; the
        /// colour is written onto the entry objects themselves, so callers holding these lists see
        /// the change.
        /// </summary>
        public void UpdateGridData(List<XApp.XAppData> xAppList1, List<XApp.XAppData> xAppList2)
        {
            this.xAppList1 = xAppList1;
            this.xAppList2 = xAppList2;
            // index counts name mismatches for the current outer entry; reaching the size of the
            // other list means no entry matched.
            int index = 0;
            SourceFile.Text = "XAPPDATA1  0x00340000";
            TargetFile.Text = "XAPPDATA2  0x00540000";
            foreach (XApp.XAppData data1 in xAppList1)
             {
                foreach (XApp.XAppData data2 in xAppList2)
                 {
                    if (data1.itemName == data2.itemName)
                    {
                        if (data1.value == data2.value)
                        {
                            data1.remarkColor = "Blue";
                            Same.Add(data1);
                        }
                        else
                        {
                            data1.remarkColor = "Red";
                            Different.Add(data1);
                        }
                        break;
                    }
                    // Reached only on a name mismatch, because a match breaks first. Example: with
                    // three entries in xAppList2 and no name match, index reaches 3 on the last
                    // one and the entry is marked Missing. An empty xAppList2 skips this loop
                    // entirely and leaves the entry in no bucket.
                    index += 1;
                    if (index == xAppList2.Count)
                    {
                        data1.remarkColor = "Green";
                        Missing.Add(data1);
                        break;
                    }

                }
                // Reset so the next outer entry starts counting from zero.
                index = 0;
             }
             // Second pass: only entries of xAppList2 whose name appears nowhere in xAppList1 are
             // coloured Orange and added; entries whose names do match keep whatever remarkColor
             // they already had.
             foreach (XApp.XAppData data2 in xAppList2)
             {
                foreach (XApp.XAppData data1 in xAppList1)
                 {
                    if (data2.itemName != data1.itemName)
                    {
                        index += 1;
                        if (index == xAppList1.Count)
                        {
                            data2.remarkColor = "Orange";
                            Added.Add(data2);
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                index = 0;
             }
            ((CollectionViewSource)LayoutRoot.Resources["DataList"]).Source = Different;
        }
    }
}
