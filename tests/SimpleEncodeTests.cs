/*
 * Checks that SimpleEncode round-trips mixed ASCII and Chinese text, both with the default and
 * with an offset of 20, and that it rejects characters outside its set.
 */
using System;
using BraraVik.Security;
using Xunit;

namespace BraraVik.Tests
{
    public class SimpleEncodeTests
    {
        [Fact]
        public void Decode_restores_what_Encode_hid()
        {
            const string text = "Pass word!中文 ~9";
            var byDefault = new SimpleEncode();
            var byOffset = new SimpleEncode(20);

            string hidden = byDefault.Encode(text);
            Assert.NotEqual(text, hidden);
            Assert.NotEqual(hidden, byOffset.Encode(text));
            Assert.Equal(text, byDefault.Decode(hidden));
            Assert.Equal(text, byOffset.Decode(byOffset.Encode(text)));
        }

        [Fact]
        public void Decode_refuses_a_character_outside_the_set()
        {
            // é is expected to fall outside the set, so Decode throws a plain Exception whose
            // message starts with the stated prefix.
            var e = Assert.Throws<Exception>(() => new SimpleEncode().Decode("ab\u00e9"));
            Assert.StartsWith("字符集中没有的字符", e.Message);
        }
    }
}
