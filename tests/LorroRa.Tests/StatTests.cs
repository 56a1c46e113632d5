using System.IO;
using UnityEngine;
using Xunit;

namespace LorroRa.Tests
{
    /// <summary>The engine stand-in is static: the test classes that use it run one at a time, saving under a temp folder.</summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }

    public class EngineFixture
    {
        public EngineFixture()
        {
            // One folder per test process, so two runs of the test project at once never share
            // saved files.
            string path = Path.Combine(Path.GetTempPath(), "lorrora-tests-" + System.Environment.ProcessId);
            Directory.CreateDirectory(path);
            // Set once, before the first test of the "Engine" collection runs, since xUnit builds
            // a collection fixture ahead of its tests.
            System.Environment.SetEnvironmentVariable("LORRORA_DATA_PATH", path);
        }
    }

    /// <summary>
    /// Classes in one xUnit collection never run in parallel, which the static engine needs.
    /// </summary>
    [Collection("Engine")]
    public class StatTests : System.IDisposable
    {
        readonly PlayerCharacter hero;

        public StatTests()
        {
            // Reset before building the hero, so no state from an earlier test leaks in.
            Engine.Reset();
            hero = new GameObject("Hero").AddComponent<PlayerCharacter>();
            // charisma, combat, magic, sanctity, scouting, thievery, stamina (and max stamina), defence, rank, money
            hero.SetPlayer("Hero", null, null, 1, 3, 1, 1, 1, 1, 10, 2, 1, 0, null);
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        static BuffEffect Buff(params Attribute[] attributes)
        {
            BuffEffect buff = ScriptableObject.CreateInstance<BuffEffect>();
            buff.attributes = attributes;
            return buff;
        }

        [Fact]
        public void ModifiersOfAnItemAndABuffAddUpAndEachSourceTakesBackOnlyItsOwn()
        {
            var sword = ScriptableObject.CreateInstance<ItemEquipable>();
            sword.id = "sword";
            sword.attributes = new[] { InventoryTests.Attribute("combat", 2) };
            var blessing = Buff(InventoryTests.Attribute("combat", 1), InventoryTests.Attribute("combat", 1));

            sword.Equip(hero);
            blessing.Apply(hero);
            // 3 from SetPlayer, plus 2 from the sword and 1 + 1 from the blessing: 7.
            Assert.Equal(7, hero.combat.Value);

            blessing.Remove(hero);
            // The blessing holds two modifiers and removing it takes back both: 7 - 2 = 5, with
            // the sword's 2 kept.
            Assert.Equal(5, hero.combat.Value);

            sword.Unequip(hero);
            Assert.Equal(3, hero.combat.Value);
        }

        // A plain stat refuses a modifier that would take it below 0; abilities and max stamina take any modifier and
        // read at least 1, while ValueWithNegatives keeps the true sum.
        [Theory]
        [InlineData("defence", -4, 2, 2)]
        [InlineData("defence", -2, 0, 0)]
        [InlineData("combat", -3, 1, 0)]
        [InlineData("max_stamina", -10, 1, 0)]
        public void ABuffRespectsTheBoundsOfTheStat(string label, int modifier, float value, float valueWithNegatives)
        {
            // Hero has defence 2, combat 3, max stamina 10: defence -4 is refused (2), -2 gives 0,
            // combat 0 and max stamina 0 read 1.
            var curse = Buff(InventoryTests.Attribute(label, modifier));

            curse.Apply(hero);

            Stat stat = hero.GetStatByLabel(label);
            Assert.Equal(value, stat.Value);
            Assert.Equal(valueWithNegatives, stat.ValueWithNegatives);
        }
    }
}
