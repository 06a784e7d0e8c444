/*
 * Tests the fingerprint template store and the ZK device wrapper. The AxZKFPEngX reader receives
 * samples through PlaceFinger from the test. TemplatesDB keeps one template per id, filled
 * directly or from a BinaryFormatter stream. ZKDevice refuses to register or identify until
 * ConnectToDevice. Registration collects a set number of samples and reports progress and its
 * result through events, after which an identification already running continues. Identification
 * is counted, so nested starts need as many stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using AxZKFPEngXControl;
using Xunit;
using Zalledor.Services.Biometric;
using Zalledor.Services.Biometric.ZK;
using Zalledor.Services.Biometric.ZK.Internal;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalledor.Services.Biometric.Tests
{
    public class TemplateStoreTests
    {
        [Fact]
        public void SerializedTemplateIsRegisteredFromStreamAndFound()
        {
            var stream = new MemoryStream();
            new ZKFingerprintTemplate("v9", "v10").SerializeToStream(stream);
            // The stream is rewound after writing. Otherwise reading would start at its end.
            stream.Position = 0;
            var db = new TemplatesDB();
            db.RegisterFromStream("anna", stream);
            var found = (ZKFingerprintTemplate)db.FindTemplate("anna");
            Assert.Equal("v9", found.TemplateV9);
            Assert.Equal("v10", found.TemplateV10);
            // Looking up an id that was never registered gives null, not an exception.
            Assert.Null(db.FindTemplate("piotr"));
        }

        [Fact]
        public void RegisteringAnIdAgainReplacesItsTemplate()
        {
            var db = new TemplatesDB();
            var second = new ZKFingerprintTemplate("b", "b");
            db.RegisterTemplate("anna", new ZKFingerprintTemplate("a", "a"));
            // A second registration under the same id replaces the first template, so the store
            // still holds one entry.
            db.RegisterTemplate("anna", second);
            Assert.Same(second, db.FindTemplate("anna"));
            Assert.Single(db.Templates);
        }

        [Fact]
        public void StreamOfOtherTypesIsRejectedOrIgnored()
        {
            var db = new TemplatesDB();
            // A serialized List<int> makes RegisterFromStream throw SerializationException. A
            // serialized string is accepted but registers nothing.
            Assert.Throws<SerializationException>(() => db.RegisterFromStream("anna", Serialized(new List<int> { 1 })));
            db.RegisterFromStream("anna", Serialized("not a template"));
            Assert.Null(db.FindTemplate("anna"));
        }

        /// <summary>
        /// Serializes any object with BinaryFormatter and rewinds the stream so it can be read
        /// straight away.
        /// </summary>
        private static Stream Serialized(object value)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);
            stream.Position = 0;
            return stream;
        }
    }

    public class IdentificationTests
    {
        /// <summary>
        /// Two 32-byte samples: Finger is 0, 5, 10 up to 155 and OtherFinger is 1, 4, 7 up to 94.
        /// Since i*5 never equals i*3+1 for whole i, they differ at every byte.
        /// </summary>
        private static readonly byte[] Finger = Enumerable.Range(0, 32).Select(i => (byte)(i * 5)).ToArray();
        private static readonly byte[] OtherFinger = Enumerable.Range(0, 32).Select(i => (byte)(i * 3 + 1)).ToArray();

        /// <summary>
        /// Starts a registration for as many samples as are given and places each one in turn. The
        /// finished event must be raised during the last PlaceFinger, or finished stays null and
        /// reading IDFor throws. Returns the template on success and null on failure.
        /// </summary>
        private static ITemplate Enrol(ZKDevice device, AxZKFPEngX reader, string id, params byte[][] samples)
        {
            RegistrationFinishedEventArgs finished = null;
            device.OnRegistrationFinished += (s, e) => finished = e;
            device.StartRegistering(id, samples.Length);
            foreach (var sample in samples) reader.PlaceFinger(sample);
            Assert.Equal(id, finished.IDFor);
            return finished.Successed ? finished.FingerprintTemplate : null;
        }

        [Fact]
        public void EnrolledFingerIsIdentifiedWithItsId()
        {
            var reader = new AxZKFPEngX();
            var device = new ZKDevice(reader);
            var triesLeft = new List<int>();
            device.OnRegistrationPending += (s, e) => triesLeft.Add(e.triesLeft);
            device.ConnectToDevice();
            var template = Enrol(device, reader, "anna", Finger, Finger, Finger);
            // Each of the three samples raises one pending event, counting the remaining tries
            // down 2, 1, 0.
            Assert.Equal(new[] { 2, 1, 0 }, triesLeft);
            // The enrolled template has to be registered with the device before identification can
            // match it.
            device.RegisterTemplate("anna", template);

            var matches = new List<IdentificationEventArgs>();
            device.OnIdentificatedSuccessfully += (s, e) => matches.Add(e);
            device.StartIdentificating();
            reader.PlaceFinger(Finger);
            // Only the enrolled finger matches, with score 100. OtherFinger raises no success, so
            // exactly one match is recorded.
            reader.PlaceFinger(OtherFinger);
            var match = Assert.Single(matches);
            Assert.Equal("anna", match.IDFor);
            Assert.Equal(100, match.Score);
        }

        [Fact]
        public void IdentificationResumesAfterARegistrationEnds()
        {
            var reader = new AxZKFPEngX();
            var device = new ZKDevice(reader);
            device.ConnectToDevice();
            device.StartIdentificating();
            // Registration starts while identification is running. Once it finishes, the device is
            // back to identifying and out of registration.
            Enrol(device, reader, "anna", Finger, Finger, Finger);
            Assert.False(device.IsNowRegistration);
            Assert.True(device.IsNowIdentificating);
        }

        [Fact]
        public void NestedIdentificationEndsOnlyWithItsLastStop()
        {
            var device = new ZKDevice(new AxZKFPEngX());
            device.ConnectToDevice();
            device.StartIdentificating();
            device.StartIdentificating();
            // After two starts, one stop leaves identification on and the second stop ends it.
            device.StopIdentificating();
            Assert.True(device.IsNowIdentificating);
            device.StopIdentificating();
            Assert.False(device.IsNowIdentificating);
        }

        [Fact]
        public void EnrolmentOfDifferentFingersFails()
        {
            var reader = new AxZKFPEngX();
            var device = new ZKDevice(reader);
            device.ConnectToDevice();
            // A different middle sample makes the registration fail. Enrol returns null and the
            // device leaves registration mode.
            Assert.Null(Enrol(device, reader, "anna", Finger, OtherFinger, Finger));
            Assert.False(device.IsNowRegistration);
        }

        [Fact]
        public void TemplatesRegisteredOfflineReachTheReaderOnConnect()
        {
            var reader = new AxZKFPEngX();
            var device = new ZKDevice(reader);
            // The template is registered before ConnectToDevice, with both versions set to the
            // Base64 of Finger, and it reaches the reader when the device connects.
            device.RegisterTemplate("anna", new ZKFingerprintTemplate(Convert.ToBase64String(Finger), Convert.ToBase64String(Finger)));
            string found = null;
            var badQuality = 0;
            device.OnIdentificatedSuccessfully += (s, e) => found = e.IDFor;
            device.OnQualityBad += (s, e) => badQuality++;
            device.ConnectToDevice();
            device.StartIdentificating();
            // An empty sample raises OnQualityBad once and no match. The next sample, Finger, is
            // then identified.
            reader.PlaceFinger(new byte[0]);
            reader.PlaceFinger(Finger);
            Assert.Equal(1, badQuality);
            Assert.Equal("anna", found);
        }

        [Fact]
        public void DeviceRefusesWorkWhenDisconnectedOrGivenAForeignTemplate()
        {
            var device = new ZKDevice(new AxZKFPEngX());
            // While disconnected, both start methods throw InvalidOperationException. A template
            // of any other ITemplate type is refused with FingerPrintTemplateErrorException, even
            // without a connection.
            var ex = Assert.Throws<InvalidOperationException>(() => device.StartRegistering("anna"));
            Assert.Equal("Nie podlaczono do urzadzenia", ex.Message);
            Assert.Throws<InvalidOperationException>(() => device.StartIdentificating());
            Assert.Throws<FingerPrintTemplateErrorException>(() => device.RegisterTemplate("anna", new ForeignTemplate()));
        }

        [Fact]
        public void HiddenIdentifyingFormOfTheEngineIdentifies()
        {
            var store = new TemplatesDB();
            store.RegisterTemplate("anna", new ZKFingerprintTemplate(Convert.ToBase64String(Finger), Convert.ToBase64String(Finger)));
            // The engine's identifying form wraps its own reader. The using block disposes it at
            // the end.
            using (var form = new ZKBiometricEngine().IdentificatingFormInstance())
            {
                string found = null;
                form.OnIdentificatedSuccessfully += (s, e) => found = e.IDFor;
                form.ShowHidden();
                form.ConnectToDevice();
                form.RegisterTemplates(store);
                form.StartIdentificating();
                // The form exposes no reader, so the test finds the reader control in its control
                // tree.
                Find((Control)form).PlaceFinger(Finger);
                Assert.Equal("anna", found);
            }
        }

        private static AxZKFPEngX Find(Control root)
        {
            // Searches depth first. It returns the root when the root is the reader, otherwise the
            // first non-null result among the children in order, or null when there is none.
            return root as AxZKFPEngX ?? root.Controls.Cast<Control>().Select(Find).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// An empty ITemplate that exists only to be rejected by the device.
        /// </summary>
        private class ForeignTemplate : ITemplate { }
    }
}
