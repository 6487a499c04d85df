/*
 * Checks that GradeBLL generates, for 2026, the three senior-high grades with years counting down
 * from 2026.
 */
using System.Collections.Generic;
using System.Linq;
using BLL;
using Entity;
using Xunit;

namespace Tests
{
    public class GradeTests
    {
        [Fact]
        public void GenerateBuildsTheGradesOfTheConfiguredStrategy()
        {
            IList<GradeInfo> grades = GradeBLL.Instance.Generate(2026);

            Assert.Equal(new[] { "高中一年级", "高中二年级", "高中三年级" }, grades.Select(g => g.GradeName));
            Assert.Equal(new[] { 2026, 2025, 2024 }, grades.Select(g => g.Year));
        }
    }
}
