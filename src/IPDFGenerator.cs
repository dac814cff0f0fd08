/*
 * Contract for turning a PDFContentObject into a PDF, returned as a path plus its bytes, with a
 * shared cache directory under Unity's persistent data path.
 */
using TenEyes;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using NativeShareNamespace;

namespace PRIBEVIA
{
    public interface IPDFGenerator
    {
        public static string CachePath { get { return Application.persistentDataPath + "/PRIBEVIACache/"; } }

        public struct PDFData
        {
            public string Path;
            public byte[] Data;
        }
        PDFData GeneratePDF(PDFContentObject content);

    }
}
