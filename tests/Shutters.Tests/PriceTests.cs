/*
 * Unit tests of the price model without UI: Shutter objects built from the bundled base, their
 * price, work, profile and engine, MathSolver formulas and conditions, and rejection of text that
 * is not a price base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Shutters.Tests
{
    public class PriceTests : AppTest
    {
        /// <summary>
        /// Each test gets a fresh base parsed from prices.json beside the test binaries,
        /// independent of the server and earlier tests.
        /// </summary>
        public PriceTests() { DataBase.priceBase = PriceBaseClass.ParseBase(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "prices.json"))); }

        /// <summary>
        /// Only size, amount and control vary; the named parts may still be replaced, as a 3000
        /// width picks P55.
        /// </summary>
        static Shutter Make(int w, int h, int amount = 1, string control = "Ленточное") =>
            new Shutter(w, h, amount, false, "Белый", false, "P39", "K137", "T40", control, "Без замка", "", "spring",
                false, false, false, "", "");

        [Fact]
        public void PriceIsPartsPlusWorkTimesAmount()
        {
            Shutter one = Make(1000, 1000), three = Make(1000, 1000, 3);
            Assert.Equal(8, one.work);
            // Amount scales the whole price: 47.30 for one, 141.90 for three, while work stays 8.
            Assert.Equal(47.30, one.Price, 2);
            Assert.Equal(8, three.work);
            Assert.Equal(141.90, three.Price, 2);
            Assert.Equal(1000, one.elements.Find(e => e.id == "E39W").size);
            Assert.Equal(2000, one.elements.Find(e => e.id == "G39W").size);
            Shutter big = Make(2400, 2000);
            Assert.Equal(9, big.work);
            // At 2400 by 2000 the requested "Ленточное" control is replaced by the one with id
            // gear.
            Assert.Equal("gear", big.controlType.id);
        }

        [Fact]
        public void ProfileFollowsWidth()
        {
            // Assert.Throws needs exactly Exception; 4001 is one over P55's widest.
            Assert.Equal("нет профиля подходящей ширины", Assert.Throws<Exception>(() => Make(4001, 1000)).Message);
            Shutter wide = Make(3000, 1000);
            Assert.Equal("P55", wide.profile.title);
            Assert.Equal("K165", wide.cover.title);
            Assert.Equal("T60", wide.tube.title);
        }

        [Fact]
        public void AutomaticControlNeedsAnEngine()
        {
            string auto = DataBase.priceBase.controlTypes.Find(c => c.id == Persistance.autoControlTypeID).title;
            Shutter s = Make(1000, 1000, 1, auto);
            Assert.Equal("Мотор 10 Нм", s.engine.title);
            Assert.Contains(s.elements, e => e.id == "M10");
            Assert.StartsWith("Нет подходящего двигателя", Assert.Throws<Exception>(() => Make(3000, 2500, 1, auto)).Message);
        }

        [Fact]
        public void MathSolverFormulasAndConditions()
        {
            MathSolver.parameters = new Dictionary<string, string> { ["width"] = "1200", ["color"] = "white" };
            // 1200 × 1.05 / 1000 = 1.26.
            Assert.Equal(1.26, MathSolver.Calculate("width*1.05/1000").Value, 6);
            Assert.True(MathSolver.ConditionSolver("width>1000"));
            Assert.False(MathSolver.ConditionSolver("width<=1000"));
            Assert.True(MathSolver.ConditionSolver("color==white"));
            Assert.False(MathSolver.ConditionSolver("color!=white"));
            // An unknown parameter gives null from Calculate and false from any condition.
            Assert.Null(MathSolver.Calculate("depth*2"));
            Assert.False(MathSolver.ConditionSolver("depth>1"));
        }

        [Fact]
        public void ParseBaseRejectsNonBase()
        {
            Assert.Null(PriceBaseClass.ParseBase("not json"));
            Assert.Null(PriceBaseClass.ParseBase("{\"a\":1}"));
        }
    }
}
