using System;
using System.Collections.Generic;
using quadario.Weather.Common;
using Xunit;

namespace StaticSkybox.Tests
{
    public class CommonTests
    {
        [Fact]
        public void AsyncSpawn_reports_once_success_after_every_task_or_the_first_failure()
        {
            var results = new List<AsyncResult>();
            Action<AsyncResult> later = null;
            var spawn = new AsyncSpawn(results.Add);
            spawn.Add(cb => cb(AsyncResult.Success));
            spawn.Add(cb => later = cb);
            spawn.Do();
            Assert.Empty(results);
            later(AsyncResult.Success);
            Assert.True(Assert.Single(results).IsSuccess);

            results.Clear();
            spawn = new AsyncSpawn(results.Add);
            spawn.Add(cb => cb(AsyncResult.GetFailed("first")));
            spawn.Add(cb => cb(AsyncResult.GetFailed("second")));
            spawn.Do();
            Assert.Equal("first", Assert.Single(results).ErrorMsg);
        }

        [Theory]
        [InlineData("0.9.0", true)]
        [InlineData(Format.VersionStr, true)]
        [InlineData("1.0.1", false)]
        public void Format_opens_the_same_or_an_older_version_only(string version, bool compatible)
        {
            Assert.Equal(compatible, Format.IsCompatible(version));
        }
    }
}
