/*
 * Unit tests for the meal discount extensions. They cover how a discount is rendered as text, how
 * the biggest discount is picked overall or within one meal type, and how the next meal id is
 * derived.
 */
using System.Collections.Generic;
using DorteTec.Database.Model;
using DorteTec.Utils.Extensions;
using Xunit;

namespace DorteTec.Tests.Model
{
    public class DiscountRulesTests
    {
        /// <summary>
        /// Builds a Pasto with no alternative discount and empty text unless the caller supplies
        /// them.
        /// </summary>
        static Pasto Meal(string id, TIPO_PASTO tipo, double percent = 0, SCONTO_ALTERNATIVO alt = SCONTO_ALTERNATIVO.Undefined, string text = "") =>
            new Pasto { Id = id, TipoPasto = tipo, ScontoPercentuale = percent, ScontoAlternativo = alt, ScontoTestuale = text };

        [Fact]
        public void AlternativeAndTextDiscountsShowBeforeThePercentage()
        {
            // The alternative discount takes precedence over both the text and the percentage.
            Assert.Equal("2ª pizza", Meal("1", TIPO_PASTO.Cena, 20, SCONTO_ALTERNATIVO.SecondaPizza, "x").GetScontoAsString());
            Assert.Equal("Dolce omaggio", Meal("1", TIPO_PASTO.Cena, 20, text: "Dolce omaggio").GetScontoAsString());
            Assert.Equal("20%", Meal("1", TIPO_PASTO.Cena, 20).GetScontoAsString());
            // This is called as an extension method, so a null meal is accepted and renders as
            // "-".
            Assert.Equal("-", ((Pasto)null).GetScontoAsString());
            Assert.Equal(SCONTO_ALTERNATIVO.PizzaNutella, SCONTO_ALTERNATIVO.PizzaNutella.Stringify().ToScontoAlternativo());
        }

        [Fact]
        public void HighestDiscountIsChosenWithinTheMealAndNewIdsFollowTheLast()
        {
            var pasti = new List<Pasto> { Meal("1", TIPO_PASTO.Pranzo, 10), Meal("4", TIPO_PASTO.Cena, 50), Meal("2", TIPO_PASTO.Pranzo, 30) };
            Assert.Equal("4", pasti.GetHighestSconto().Id);
            // Within Pranzo, 30% (id 2) beats 10% (id 1). Cena's 50% is excluded even though it is
            // the highest overall.
            Assert.Equal("2", pasti.GetHighestSconto(TIPO_PASTO.Pranzo).Id);
            Assert.Null(new List<Pasto>().GetHighestSconto());
            // With ids 1, 4 and 2 the result is 5, one past the largest id. It is not the count
            // plus one (4), nor one past the last entry (3).
            Assert.Equal("5", pasti.GetAvailableID());
        }
    }
}
