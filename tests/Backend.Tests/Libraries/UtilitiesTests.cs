/*
 * Checks the validation attributes and the region cache of the utilities library. Model has one
 * property per attribute, with defaults that pass. Errors runs Validator.TryValidateObject over
 * all properties and returns only the messages. The cache test counts how often a loader runs, to
 * show when GetOrAdd reuses a stored value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Elderix.Utilities.Cache;
using Elderix.Utilities.v45;
using Elderix.Utilities.v45.DataAnnotations;
using Xunit;

namespace Backend.Tests.Libraries
{
    // The validation attributes and the cache of Elderix.Utilities.
    public class UtilitiesTests
    {
        private class Model
        {
            [GreaterThan(0)]
            public int Quantity { get; set; } = 1;

            [DateRange(2000, 1, 1, 2030, 12, 31)]
            public DateTime Date { get; set; } = new DateTime(2020, 1, 1);

            public string Phone { get; set; }

            [RequiredIfHasValue(nameof(Phone))]
            public string Country { get; set; }

            [ElementCount(Minimum = 1, Maximum = 2)]
            public List<string> Lines { get; set; } = new List<string> { "a" };

            [EmailCharacters]
            public string Email { get; set; } = "a@b.example";
        }

        private static string[] Errors(Model model)
        {
            var results = new List<ValidationResult>();
            // Passing true makes the validator check the attributes on every property, not only
            // Required; without it the range, count and email rules would not run.
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results.Select(r => r.ErrorMessage).ToArray();
        }

        [Fact]
        public void ValidationAttributesReportEachBrokenRuleWithItsMessage()
        {
            Assert.Empty(Errors(new Model()));
            // An empty Phone counts as having no value, so Country is not required.
            Assert.Empty(Errors(new Model { Phone = "" }));

            // Each property breaks one rule: a quantity of 0, a date before 2000, a phone without
            // a country, an empty Lines list, and a typographic apostrophe in the email.
            var errors = Errors(new Model
            {
                Quantity = 0,
                Date = new DateTime(1999, 1, 1),
                Phone = "+45 1234",
                Lines = new List<string>(),
                Email = "o’neil@b.example"
            });

            Assert.Contains("The field Quantity must be greater than 0.", errors);
            Assert.Contains(errors, e => e.StartsWith("The field Date must be a date between"));
            Assert.Contains("The field Country is required when Phone has a value.", errors);
            Assert.Contains("The field Lines must have between 1 and 2 elements.", errors);
            Assert.Contains("The email contains invalid characters.", errors);
            Assert.Throws<ElderixValidationException>(() => ElderixValidationHelper.CheckValidationResults(new[] { new ValidationResult("bad") }));
        }

        [Fact]
        public void CacheAddsOnceAndClearsOnlyTheRegionAsked()
        {
            var cache = new CacheController(CacheFactory.Create(CacheFactory.ElderixCacheType.MemoryCache), 60);
            var calls = 0;
            // calls rises each time the loader runs, so the number in a returned value shows which
            // load produced it.
            Func<string> load = () => "value" + ++calls;

            Assert.Equal("value1", cache.GetOrAdd("key", load, "Udf"));
            Assert.Equal("value1", cache.GetOrAdd("key", load, "Udf"));
            // The same key in another region is a separate entry and triggers a second load.
            Assert.Equal("value2", cache.GetOrAdd("key", load, "ValidValues"));

            cache.Clear("Udf");

            Assert.False(cache.Contains("key", "Udf"));
            Assert.Equal("value2", cache.Get<string>("key", "ValidValues"));
            Assert.Equal("value3", cache.GetOrAdd("key", load, "Udf"));
        }
    }
}
