// Upgrades on the terminal, and the rules of purchases, their effects, buttons and level bars.
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SpaceWash.Environment;
using SpaceWash.Weapon;
using Xunit;

namespace SpaceWash.Tests
{
    /// <summary>
    /// Checks the upgrade terminal. EquipmentUpgradeSystem purchases take money from GameManager;
    /// refusals at the cap or for lack of money play a sound and charge nothing. Buttons turn green
    /// only when affordable, level bars fill one segment per level, and each upgrade reaches the
    /// jet, the hose or the water column. One test earns money from a washed order and buys with
    /// the crosshair through WashTests; the rest call the shop directly.
    /// </summary>
    public class UpgradeTests
    {
        private const string Green = "interactable, tint (0.13, 0.70, 0.32, 1.00)", Grey = "not interactable, tint (0.38, 0.40, 0.43, 1.00)";
        private const string Filled = "color (0.15, 0.85, 1.00, 1.00)", Empty = "color (0.15, 0.20, 0.26, 1.00)";

        private static EquipmentUpgradeSystem Shop => Play.Find<EquipmentUpgradeSystem>();

        private static int Money { get => GameManager.MANAGER.Money; set => GameManager.MANAGER.Money = value; }

        /// <summary>
        /// Returns the colours of the named upgrade's segments in the order they appear on the
        /// screen.
        /// </summary>
        private static string[] Segments(string screen, string upgrade) =>
            Regex.Matches(screen, $"image {upgrade}Segment\\d: (.*), fill").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Reads a private instance field by reflection; the cast throws unless the field holds a
        /// float.
        /// </summary>
        private static float Field(object o, string name) => (float)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void MoneyFromAnOrderBuysAnUpgradeWithTheCrosshair()
        {
            WashTests.StartShift();
            Play.Do(WashTests.Wash());
            WashTests.Send();
            string screen = Play.Do("wait 2");
            int money = Money;
            Assert.Contains("button PowerButton: " + Green, screen);
            Assert.Contains("button AutomationButton: " + Grey, screen);
            // A grey button does nothing when shot: no sound plays and the money is unchanged.
            screen = Play.Do(WashTests.Aim("AutomationButton") + "tap mouse-left\nwait 0.1");
            Assert.DoesNotContain("sound SfxAudio", screen);
            Assert.Equal(money, Money);
            screen = Play.Do(WashTests.Aim("PowerButton") + "tap mouse-left\nwait 0.1");
            Assert.Contains($"MoneyNotice(Clone): -100", screen);
            Assert.Contains("sound SfxAudio: Purchase", screen);
            Assert.Contains("text PowerLevelText: 1/5", screen);
            Assert.Equal(new[] { Filled, Empty, Empty, Empty, Empty }, Segments(screen, "Power"));
            Assert.Contains("text PressureText: 79%", screen);
            Assert.Contains($"text MoneyText: {money - 100}", Play.Do("wait 2"));
        }

        [Fact]
        public void RefusalsAtTheCapOrForWantOfMoneyPlayTheSoundAndChargeNothing()
        {
            Play.Start("SampleScene");
            Shop.UpgradeHoseLength();
            string screen = Play.Do("wait 0.02");
            Assert.Contains("sound SfxAudio: InsufficientFunds", screen);
            Assert.Contains("text HoseLevelText: 0/5", screen);
            Assert.Equal(0, Money);

            Money = 1500;
            Shop.UpgradeMaxPower();
            Shop.UpgradeMaxPower();
            Assert.Equal(new[] { Filled, Filled, Empty, Empty, Empty }, Segments(Play.Do("wait 0.02"), "Power"));
            // Five power levels and the automation together bring 1500 down to 500.
            for (int i = 0; i < 3; i++) Shop.UpgradeMaxPower();
            Shop.UpgradePumpAutomation();
            screen = Play.Do("wait 1");
            Assert.Equal(500, Money);
            // Power at 5/5 and automation at 1/1 are refused at their caps. The money stays 500,
            // and the refusal sound plays instead of the purchase sound.
            Shop.UpgradeMaxPower();
            Shop.UpgradePumpAutomation();
            screen = Play.Do("wait 0.02");
            Assert.Equal(500, Money);
            Assert.Contains("sound SfxAudio: InsufficientFunds", screen);
            Assert.DoesNotContain("sound SfxAudio: Purchase", screen);
            Assert.Contains("text PowerLevelText: 5/5", screen);
            Assert.Contains("text PowerButtonText: Куплено", screen);
            Assert.Contains("text AutomationButtonText: Куплено", screen);
            Assert.Contains("text AutomationLevelText: 1/1", screen);
            Assert.Contains("button PowerButton: " + Grey, screen);
            Assert.Contains("button AutomationButton: " + Grey, screen);
            // At 500, capacity is still affordable and stays green.
            Assert.Contains("button CapacityButton: " + Green, screen);
        }

        [Fact]
        public void AButtonTurnsGreenAndInteractableOnceItsPriceIsAffordable()
        {
            Play.Start("SampleScene");
            Money = 99;
            Assert.Contains("button PowerButton: " + Grey, Play.Do("wait 0.02"));
            // The power price is 100: 99 keeps the button grey, and exactly 100 turns it green.
            Money = 100;
            Assert.Contains("button PowerButton: " + Green, Play.Do("wait 0.02"));
        }

        [Fact]
        public void EachUpgradeReachesItsDevice()
        {
            Play.Start("SampleScene");
            WaterJet jet = Play.Find<WaterJet>();
            WaterColumn column = Play.Find<WaterColumn>();
            HoseController hose = Play.Find<HoseController>();
            Money = 5000;
            // Pressure is clamped to the current maximum: 20 before the upgrade and 25 after one
            // power level.
            jet.Pressure = 100f;
            Assert.Equal(20f, jet.Pressure);
            Shop.UpgradeMaxPower();
            jet.Pressure = 100f;
            Assert.Equal(25f, jet.Pressure);
            Shop.UpgradeWashPower();
            Assert.Equal(6f, Field(jet, "maxWashPower"));
            Shop.UpgradeHoseLength();
            Assert.Equal(22f, Field(hose, "maxLength"));
            // After draining the column, one second refills 10; after the regen upgrade it refills
            // 20.
            column.ConsumeWater(100f);
            Play.Do("wait 1");
            Assert.Equal(10f, column.CurrentWater, 0);
            Shop.UpgradeRegenSpeed();
            column.ConsumeWater(100f);
            Play.Do("wait 1");
            Assert.Equal(20f, column.CurrentWater, 0);
            Shop.UpgradeMaxCapacity();
            Assert.Contains(" / 150", Play.Do("wait 0.1"));
        }
    }
}
