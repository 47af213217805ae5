using System;
using System.IO;
using BELMEVEL.Analytics.BusinessObjects;
using Xunit;

namespace BELMEVEL.Analytics.Tests
{
    public class UtilitiesFileTests
    {
        [Fact]
        public void CheckConnectionAnswersTrue()
        {
            Assert.True(new UtilitiesClass().CheckConnection());
        }
    }
}
