using System.IO;
using NativeShareNamespace;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Makes the PDF of a print layout, keeps it in the cache folder and hands it to the device's
    /// share sheet. Errors are left to the caller.
    /// </summary>
    public class PDFCreator
    {
        private readonly IPDFGenerator generator = new PdfSharpPDFGenerator();

        public void CreatePDF(string name, PDFContentObject content)
        {
            IPDFGenerator.PDFData pdf = generator.GeneratePDF(content);

            Directory.CreateDirectory(IPDFGenerator.CachePath);
            string path = IPDFGenerator.CachePath + name;
            File.WriteAllBytes(path, pdf.Data);
            Debug.Log("PDFCreator.CreatePDF(): PDF written to " + path);

            new NativeShare()
                .AddFile(path)
                .SetSubject("Druckvorlage")
                .SetText("Meine Druckvorlage")
                .Share();
        }
    }
}
