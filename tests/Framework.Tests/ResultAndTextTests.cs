using System;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Framework.Versions;
using Xunit;

namespace Framework.Tests
{
    public class ResultAndTextTests
    {
        [Fact]
        public void TryResultConversionsKeepTheOutcome()
        {
            var failure = new InvalidOperationException("boom");

            // Implicit conversions are used here: from an exception, from TryResult.Success and
            // from a bare value.
            TryResult<int> fromFailure = failure.ToFailedTryResult();
            TryResult<int> fromSuccess = TryResult.Success;
            TryResult<bool> fromValue = true;
            // ChangePayload drops the value but passes on the very same exception instance.
            TryResult passedOn = new TryResult<string[]>(failure).ChangePayload();

            Assert.True(fromFailure.IsFaulted);
            Assert.Same(failure, fromFailure.Exception);
            Assert.False(fromSuccess.IsFaulted);
            Assert.False(fromValue.IsFaulted);
            Assert.True(fromValue.Value);
            Assert.Same(failure, passedOn.Exception);
            Assert.False(new TryResult<string>("x").ChangePayload().IsFaulted);
        }

        [Theory]
        [InlineData("1.2.3.4", "1.2.3.3", 1)]
        [InlineData("1.2.3.4", "1.2.3.4", 0)]
        [InlineData("1.2.3", "1.2.3.1", -1)]
        [InlineData("2.0", "1.9.9.9", 1)]
        [InlineData("2023.03.04", "2023.3.4.0", 0)]
        [InlineData("1.10.0", "1.9.0", 1)]
        public void VersionsCompareAllFourParts(string left, string right, int expected)
        {
            var builder = new VersionInfoBuilder();
            var a = builder.Build(left);
            var b = builder.Build(right);

            Assert.Equal(expected > 0, a > b);
            Assert.Equal(expected < 0, a < b);
            Assert.Equal(expected > 0, a.GreaterThanWithRevision(b));
            Assert.Equal(expected >= 0, a.GreaterThanOrEqualWithRevision(b));
            Assert.Equal(expected == 0, a.EqualWithRevision(b));
        }

        [Fact]
        public void VersionTextAndNull()
        {
            var version = new VersionInfoBuilder().Build("3.1.7-beta");

            // The "-beta" suffix is dropped and the result is padded to four parts.
            Assert.Equal("3.1.7.0", version.ToString());
            // Any version compares greater than null.
            Assert.True(version > null);
            Assert.Equal("0.0.0.0", new VersionInfoBuilder().Build(null).ToString());
        }

        [Theory]
        [InlineData("42")]
        [InlineData("2024-01-02T03:04:05")]
        [InlineData("")]
        public void XorWithSaltReadsBackWhatItWrote(string text)
        {
            var stored = text.XorWithSalt();

            Assert.Equal(text, stored.XorWithSalt());
            // Passing null as the salt argument round-trips as well.
            Assert.Equal(text, CryptoHelper.XorWithSalt(CryptoHelper.XorWithSalt(text, null), null));
            // The stored text holds no control characters, so it can be kept as plain text.
            Assert.DoesNotContain(stored, c => char.IsControl(c));
        }

        [Fact]
        public void HashesHaveTheirShapes()
        {
            // The hash string is lowercase hex with no separators.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".GetMD5Hash());
            // The Guid constructor reads the first three groups little-endian, so those bytes
            // appear reversed compared with the hex string above.
            Assert.Equal(new Guid("98500190-d23c-b04f-d696-3f7d28e17f72"), new Guid(CryptoHelper.GetMD5Hash("abc")));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", CryptoHelper.GetSha1Hash("abc"));
        }

        [Theory]
        [InlineData(null, "abc", false)]
        [InlineData("https://www.YouTube.com/watch?v=1", @"youtube\.com/watch", true)]
        [InlineData("https://vimeo.com/1", @"youtube\.com", false)]
        public void IsMatchingIgnoreCase(string value, string pattern, bool expected)
        {
            Assert.Equal(expected, value.IsMatchingIgnoreCase(pattern));
        }
    }
}
