// A plain stand-in for Microsoft ReportViewer for Windows Forms, a report renderer that no package
// registry serves. It holds only the members that the program calls, and renders no .rdlc: the
// control shows the report file's name and how many rows each data source holds.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum ZoomMode
    {
        FullPage,
        PageWidth,
        Percent
    }

    public class ReportViewer : UserControl
    {
        private readonly Label Summary = new Label { Dock = DockStyle.Fill };

        public ReportViewer()
        {
            Controls.Add(Summary);
            Reset();
        }

        public LocalReport LocalReport { get; private set; }

        public ZoomMode ZoomMode { get; set; }

        public void Reset()
        {
            LocalReport = new LocalReport();
            Summary.Text = "";
        }

        public void RefreshReport()
        {
            Summary.Text = LocalReport.ReportPath + "\n" + string.Join("\n",
                LocalReport.DataSources.Select(source => source.Name + ": " + source.Value.Rows.Count + " rows"));
        }
    }

    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
        }

        public Collection<ReportDataSource> DataSources { get; private set; }

        public string ReportPath { get; set; }

        public bool EnableExternalImages { get; set; }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; private set; }

        public DataTable Value { get; private set; }
    }

    public class ReportParameter
    {
        public ReportParameter()
        {
            Values = new List<string>();
        }

        public string Name { get; set; }

        public List<string> Values { get; private set; }
    }
}
