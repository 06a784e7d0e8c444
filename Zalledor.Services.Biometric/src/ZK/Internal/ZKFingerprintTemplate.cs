/*
 * A serializable template holding the engine's version 9 and version 10 template strings, which
 * ZKDevice adds to the engine's cache together. Serialization is custom: GetObjectData writes
 * three named values and the protected constructor reads them back under the same names, so
 * renaming a key stops previously saved streams from being read.
 */
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zalledor.Services.Biometric.ZK.Internal
{
    [Serializable]
    internal class ZKFingerprintTemplate : ITemplate, ISerializable
    {
        private int m_version;

        public ZKFingerprintTemplate(string templateV9, string templateV10)
        {
            m_version = 1;
            TemplateV9 = templateV9;
            TemplateV10 = templateV10;
        }

        // Hint: Binary Formatter requires the deserialization constructor.
        protected ZKFingerprintTemplate(SerializationInfo info, StreamingContext context)
        {
            m_version = (int)info.GetValue("Version", typeof(int));
            TemplateV9 = info.GetValue("TemplateV9", typeof (string)) as string;
            TemplateV10 = info.GetValue("TemplateV10", typeof(string)) as string;
        }

        public string TemplateV9 { get; private set; }
        public string TemplateV10 { get; private set; }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", m_version);
            info.AddValue("TemplateV9", TemplateV9);
            info.AddValue("TemplateV10", TemplateV10);
        }
    }
}
