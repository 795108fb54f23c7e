/*
 * Tests static helpers from PM.Utils one at a time: whitespace and link-prefix handling in
 * strings, list joining, RSA signature checks, the level-gated logger, round trips of the
 * notification string and the weighted pick of playable ad URLs. PMLogger's flags and the inter ad
 * list are static and shared, so the tests that change them put them back in finally blocks. This
 * lets later tests start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PM.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PMUtilsTests : GameTest
    {
        [Fact]
        public void StringUtilsRemoveTrimAndRewriteLinks()
        {
            Assert.True(PMStringUtils.HasWhitespaces("a\tb"));
            // A tab counts as whitespace but a carriage return does not, so RemoveWhitespaces in
            // the next assertion also keeps the trailing \r.
            Assert.False(PMStringUtils.HasWhitespaces("a\rb"));
            Assert.Equal("abc\r", PMStringUtils.RemoveWhitespaces(" a b\n\tc\r"));
            // Every repeated opening marker is stripped, so "[[mid]" loses both leading brackets
            // and the closing one. Empty input gives null, not an empty string.
            Assert.Equal("mid", PMStringUtils.TrimString("[[mid]", "[", "]"));
            Assert.Null(PMStringUtils.TrimString("", "[", "]"));
            // Each known prefix is rewritten by swapping letters: https becomes htpts, www becomes
            // wuwu and a bare ftp becomes fpt. The host and the other words stay as they are.
            Assert.Equal("see htpts://wuwu.x.org or fpt", PMStringUtils.ChangeLinkPrefixes("see https://www.x.org or ftp"));
        }

        [Fact]
        public void ListToDelimitedStringPutsTheDelimiterBetweenItems()
        {
            Assert.Equal("1;2;3", new List<int> { 1, 2, 3 }.ListToDelimitedString(';'));
            // An empty list joins to an empty string. The call without an argument uses the
            // method's default delimiter.
            Assert.Equal("", new List<string>().ListToDelimitedString());
        }

        [Fact]
        public void VerifyRSADataWithSHA256AcceptsTheSignerAndRejectsATamperedSignature()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                byte[] data = Encoding.UTF8.GetBytes("receipt 42");
                // A fresh 2048-bit key signs with SHA-256 and PKCS#1 v1.5 padding. The public key
                // is passed as Base64 SubjectPublicKeyInfo text.
                byte[] signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                string key = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
                Assert.True(PMSecurityUtils.VerifyRSADataWithSHA256(data, signature, key));
                // Flipping every bit of one signature byte must make the same data and key fail
                // verification.
                signature[10] ^= 0xFF;
                Assert.False(PMSecurityUtils.VerifyRSADataWithSHA256(data, signature, key));
            }
        }

        [Fact]
        public void LoggerPrintsOnlyWithDebugAndAtOrAboveItsLevel()
        {
            // PMLogger's flags are static, so the finally block restores DEBUG and LogLevel even
            // when an assertion fails.
            try
            {
                // DEBUG is still false here, so even a NORMAL message is dropped and nothing from
                // this line reaches the captured log.
                PMLogger.Log("hidden", PMLogLevel.NORMAL);
                PMLogger.DEBUG = true;
                // The one-argument overload logs nothing while the threshold is NORMAL, which is
                // why "plain" is missing from the expected list.
                PMLogger.Log("plain");
                PMLogger.Log("normal", PMLogLevel.NORMAL);
                PMLogger.LogLevel = PMLogLevel.LOW;
                PMLogger.Log("low", PMLogLevel.LOW);
                // A warning puts the context object's type name between the level tag and the
                // message.
                PMLogger.LogWarning("warn", new GameObject("obj"));
                Assert.Equal(new[] { "LOG INFO : normal", "LOG INFO : low", "LOG WARN : UnityEngine.GameObject : warn" },
                    StandIn.Logged.Select(l => l.Value));
            }
            finally { PMLogger.DEBUG = false; PMLogger.LogLevel = PMLogLevel.NORMAL; }
        }

        [Fact]
        public void LocalNotificationTemplateParsesAndSerializesItsFields()
        {
            var due = new DateTime(2020, 5, 1, 8, 30, 0);
            // The string form is id, title, message and due time in ticks, joined by "|||". A due
            // time in the past makes IsFired true.
            var n = new LocalNotificationTemplate("7|||Title|||Body|||" + due.Ticks);
            Assert.Equal(7, n.id);
            Assert.Equal("Body", n.message);
            Assert.True(n.IsFired);
            // SerializedString is the same "|||" text encoded as UTF-8 and then Base64, so
            // decoding it gives back the input exactly.
            string plain = Encoding.UTF8.GetString(Convert.FromBase64String(n.SerializedString));
            Assert.Equal("7|||Title|||Body|||" + due.Ticks, plain);
            Assert.False(new LocalNotificationTemplate(1, "t", "m", DateTime.Now.AddDays(1)).IsFired);
            // A string with too few fields fails with IndexOutOfRangeException instead of a parse
            // error.
            Assert.Throws<IndexOutOfRangeException>(() => new LocalNotificationTemplate("1|||only"));
        }

        [Fact]
        public void PlayableAdIsPickedByCumulativeChance()
        {
            var inter = PMCrossPromoPlayableDataCollection.playableAds_inter;
            inter.Clear();
            // The inter list is static and shared, so it is cleared before the test and again in
            // finally.
            try
            {
                inter.Add(new PMCrossPromoPlayableData { chance = 30, playableURL = "a" });
                inter.Add(new PMCrossPromoPlayableData { chance = 70, playableURL = "b" });
                // With chances of 30 and 70, about 120 of the 400 draws should be "a". The range
                // 80 to 160 allows for random spread, and every draw must return one of the two
                // URLs.
                var picks = Enumerable.Range(0, 400).Select(_ => PMCrossPromoPlayableDataCollection.getPlayableAdURL_inter()).ToList();
                Assert.InRange(picks.Count(p => p == "a"), 80, 160);
                Assert.Equal(400, picks.Count(p => p == "a" || p == "b"));
                // With b's chance at 0 the total is only 30, so some of the 50 draws must fall
                // past every entry and return an empty string.
                inter[1].chance = 0;
                Assert.Contains("", Enumerable.Range(0, 50).Select(_ => PMCrossPromoPlayableDataCollection.getPlayableAdURL_inter()));
                // The video list is empty, so its getter returns an empty string.
                Assert.Equal("", PMCrossPromoPlayableDataCollection.getPlayableAdURL_video());
            }
            finally { inter.Clear(); }
        }
    }
}
