/*
 * Validates small configs against the fixture's description and checks which node each rule marks
 * and with which validation info Id. Validate imports a config and expects the whole manager to be
 * Invalid. It then finds the target by XPath and returns the Id, resolved text and filling words
 * of the target's single validation info. The tests cover a valid config, one broken config per
 * rule, an unknown attribute that only warns, and commented-out elements that are skipped.
 */
using System;
using System.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Xunit;

namespace MiveTra.RenneTo.Config.DotNetWrapper.Tests
{
    public class ValidationRuleTests
    {
        /// <summary>
        /// An XPath containing '@' is looked up as an attribute, any other as an element.
        /// invalidCount defaults to 1 for configs that break one rule once.
        /// </summary>
        private static Tuple<int, string, string[]> Validate(string config, string xpath, int invalidCount = 1)
        {
            using (var f = new Fixture(true, config))
            {
                f.Manager.Validate();
                Assert.Equal(ValidationState.Invalid, f.Manager.ValidationState);
                var invalid = f.Manager.FindValidationsByValidationState(ValidationState.Invalid).ToList();
                var target = xpath.Contains("@") ? (IValidation)f.Document.SelectAttribute(xpath) : f.Document.SelectElement(xpath);
                Assert.Equal(ValidationState.Invalid, target.ValidationState);
                // Counts every invalid validation in the manager, so a config that breaks a second
                // rule by accident fails here.
                Assert.Equal(invalidCount, invalid.Count);
                // Single throws unless the target carries exactly one validation info.
                var info = target.ValidationInfo.Single();
                return Tuple.Create(info.Id, info.ResolvedText, info.FillingWords.ToArray());
            }
        }

        [Fact]
        public void ValidConfigIsOkEverywhere()
        {
            // Speed 10 passes, so the range includes its upper end. Two Axis children meet the
            // lower bound, and a Drill fills the abstract Tool slot.
            using (var f = new Fixture(true, "<Machine Name='M' Speed='10' Code='ABC' Calc='(a+1)'><Axis Id='X'/><Axis Id='Y'/><Drill/></Machine>"))
            {
                f.Manager.Validate();
                Assert.Equal(ValidationState.Valid, f.Manager.ValidationState);
                // After Validate, no node may be left without a state.
                Assert.Empty(f.Manager.FindValidationsByValidationState(ValidationState.NoState));
            }
        }

        [Fact]
        public void EachRuleReportsItsError()
        {
            // Id 1 comes with text naming the attribute and the element, and its filling words are
            // those two names in that order.
            var required = Validate("<Machine><Axis/></Machine>", "/Machine");
            Assert.Equal(1, required.Item1);
            Assert.Equal("The required attribute 'Name' of element 'Machine' is missing.", required.Item2);
            Assert.Equal(new[] { "Name", "Machine" }, required.Item3);

            // An empty required value reports the same Id as a missing one.
            Assert.Equal(1, Validate("<Machine Name=''><Axis/></Machine>", "/Machine").Item1);
            // A wrong value type gives Id 2 here: 1.5 for a long, an empty double, an unknown enum
            // value and an unbalanced formula. Failing the regular expression and exceeding the
            // range give Id 3.
            Assert.Equal(2, Validate("<Machine Name='M' Count='1.5'><Axis/></Machine>", "/Machine/@Count").Item1);
            Assert.Equal(2, Validate("<Machine Name='M' Speed=''><Axis/></Machine>", "/Machine/@Speed").Item1);
            Assert.Equal(2, Validate("<Machine Name='M' Color='Green'><Axis/></Machine>", "/Machine/@Color").Item1);
            Assert.Equal(3, Validate("<Machine Name='M' Code='abc'><Axis/></Machine>", "/Machine/@Code").Item1);
            Assert.Equal(3, Validate("<Machine Name='M' Speed='11'><Axis/></Machine>", "/Machine/@Speed").Item1);
            Assert.Equal(2, Validate("<Machine Name='M' Calc='(a+1'><Axis/></Machine>", "/Machine/@Calc").Item1);
            // Both zero and four Axis children break the one-to-three bound and report Id 4 on
            // Machine.
            Assert.Equal(4, Validate("<Machine Name='M'/>", "/Machine").Item1);
            Assert.Equal(4, Validate("<Machine Name='M'><Axis/><Axis/><Axis/><Axis/></Machine>", "/Machine").Item1);
            // An element the description does not declare is marked itself, with Id 5.
            Assert.Equal(5, Validate("<Machine Name='M'><Axis/><Spindle/></Machine>", "/Machine/Spindle").Item1);
            // The duplicate Id leaves two invalid validations in total, and the third Axis's Id
            // attribute carries Id 6.
            Assert.Equal(6, Validate("<Machine Name='M'><Axis Id='A'/><Axis Id='B'/><Axis Id='A'/></Machine>", "/Machine/Axis[3]/@Id", 2).Item1);
        }

        [Fact]
        public void UnknownAttributeIsAWarning()
        {
            using (var f = new Fixture(true, "<Machine Name='M' Extra='1'><Axis/></Machine>"))
            {
                f.Manager.Validate();
                Assert.Equal(ValidationState.WarningState, f.Manager.ValidationState);
                // An unknown attribute gets Id 9 and lowers the manager only to WarningState.
                Assert.Equal(9, f.Root.GetAttribute("Extra").ValidationInfo.Single().Id);
            }
        }

        [Fact]
        public void CommentedOutElementsAreNotValidated()
        {
            // Elements flagged with CommentedOut='true' are skipped, so the undeclared Spindle
            // raises no error and the manager stays Valid.
            using (var f = new Fixture(true, "<Machine Name='M' xmlns:pd='http://www.fentavan.de/prodef'><Axis/><Axis Id='1' pd:CommentedOut='true'/><Spindle pd:CommentedOut='true'/></Machine>"))
            {
                f.Manager.Validate();
                Assert.Equal(ValidationState.Valid, f.Manager.ValidationState);
            }
        }
    }
}
