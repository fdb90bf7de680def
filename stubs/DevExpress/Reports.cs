// Stand-in for XAF ReportsV2 and XtraReports: a plain renderer that writes a valid one-page PDF naming the report,
// with one line per row of its data source (the row's default property, else its text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DevExpress.XtraReports.UI;

namespace DevExpress.ExpressApp.ReportsV2
{
    public interface IReportDataV2
    {
        string DisplayName { get; }
    }

    public class ReportStorage
    {
        /// <summary>
        /// Gives a new empty report that carries only the display name, unlike XAF's report
        /// storage, which loads the layout saved with the report data.
        /// </summary>
        public XtraReport LoadReport(IReportDataV2 reportData) => new XtraReport { DisplayName = reportData.DisplayName };
    }

    public static class ReportDataProvider
    {
        public static ReportStorage ReportsStorage { get; } = new ReportStorage();
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public string DisplayName { get; set; }
        public object DataSource { get; set; }

        /// <summary>
        /// Writes the display name and one Helvetica text line per data row, unlike XtraReports,
        /// which renders the report's bands and controls.
        /// </summary>
        public void ExportToPdf(Stream stream)
        {
            var lines = new List<string> { DisplayName };
            foreach (object row in (DataSource as IEnumerable) ?? new object[0])
            {
                string property = row.GetType().GetCustomAttribute<DefaultPropertyAttribute>()?.Name;
                lines.Add(Convert.ToString(property != null ? row.GetType().GetProperty(property)?.GetValue(row) : row, CultureInfo.InvariantCulture));
            }
            var content = new StringBuilder("BT /F1 12 Tf 50 800 Td 16 TL\n");
            foreach (string line in lines) content.Append("(").Append(Escape(line)).Append(") Tj T*\n");
            content.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            byte[] bytes = Encoding.ASCII.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        // The standard PDF font has no Vietnamese letters: marks are dropped and đ becomes d.
        static string Escape(string text)
        {
            string plain = new string((text ?? "").Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                .Replace('đ', 'd').Replace('Đ', 'D');
            return new string(plain.Select(c => c < 128 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
