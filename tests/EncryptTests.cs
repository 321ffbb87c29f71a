/*
 * Checks that the encrypted number wrappers convert to and from plain int, float and double
 * without changing the value, and that EncryptInt compares by value.
 */
using BrilaRex;
using Xunit;

public class EncryptTests
{
    [Fact]
    public void EncryptedNumbersKeepTheirValue()
    {
        // Fifty values from -7 to 42 cover negatives, zero and positives, through both the
        // implicit conversion and Get.
        for (int i = 0; i < 50; i++)
        {
            EncryptInt n = -7 + i;
            Assert.Equal(-7 + i, (int)n);
            Assert.Equal(-7 + i, (int)EncryptInt.Get(-7 + i));
        }
        EncryptFloat f = 3.25f;
        Assert.Equal(3.25f, (float)f);
        Assert.Equal(-0.5f, (float)EncryptFloat.Get(-0.5f));
        EncryptDouble d = 1e300;
        Assert.Equal(1e300, (double)d);
        Assert.Equal(-7.125, (double)EncryptDouble.Get(-7.125));
    }

    [Fact]
    public void TwoEncryptedIntsOfOneValueCompareEqual()
    {
        EncryptInt a = 42, b = 42, c = 43;
        Assert.True(a == b);
        Assert.True(a.Equals(b));
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.True(a != c);

        // Null and other types compare unequal, without throwing.
        EncryptInt none = null;
        Assert.False(a == null);
        Assert.True(a != none);
        Assert.True(none == null);
        Assert.False(a.Equals(null));
        // A boxed plain int of the same value does not match.
        Assert.False(a.Equals(42));
    }
}
