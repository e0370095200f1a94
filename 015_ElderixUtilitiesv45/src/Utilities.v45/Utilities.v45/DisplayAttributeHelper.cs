/*
 * Reads the Name and Description of a DisplayAttribute on a property and resolves them through a
 * resource type when one is set. If the property has no attribute, it falls back to a property or
 * field of the same name on the class given by the type's MetadataTypeAttribute. The public
 * methods take either a type and property name or a lambda such as x => x.Address.City.
 * GetLocalPropertyInfo turns the lambda into the declaring type and the last property name, then
 * passes them through the same lookup. Every public method returns null when no attribute is
 * found.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace Elderix.Utilities.v45
{
    public static class DisplayAttributeHelper
    {
        /// <summary>
        /// Carries the result of GetLocalPropertyInfo: the type that declares the final property in
        /// the lambda's path, and that property's name.
        /// </summary>
        private class LocalPropertyInfo
        {
            public string PropertyName
            {
                get; set;
            }

            public Type Type
            {
                get; set;
            }
        }

        /// <summary>
        /// Shared lookup for both public name and description methods. It returns null when no
        /// DisplayAttribute is found on the property or its metadata counterpart.
        /// </summary>
        private static DisplayAttributeValues GetDisplayAttributeValues(Type type, string propertyName)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            var property = type.GetProperty(propertyName);

            // SingleOrDefault is used here because DisplayAttribute cannot be applied more than
            // once to a member, so this yields the attribute or null.
            var displayAttribute = (DisplayAttribute)property.GetCustomAttributes(typeof(DisplayAttribute), true).SingleOrDefault();

            if (displayAttribute == null)
            {
                // Check for metadata
                var metadataType = (MetadataTypeAttribute)type.GetCustomAttributes(typeof(MetadataTypeAttribute), true).FirstOrDefault();
                // The null-conditional lets types without a MetadataTypeAttribute skip the
                // metadata search, and displayAttribute then stays null.
                var metadataProperty = metadataType?.MetadataClassType.GetProperty(propertyName);

                if (metadataProperty != null)
                {
                    displayAttribute = (DisplayAttribute)metadataProperty.GetCustomAttributes(typeof(DisplayAttribute), true).SingleOrDefault();
                }
                else
                {
                    // Metadata classes may declare plain fields instead of properties, so a field
                    // with the same name is tried when no property matches.
                    var metadataField = metadataType?.MetadataClassType.GetField(propertyName);

                    if (metadataField != null)
                    {
                        displayAttribute = (DisplayAttribute)metadataField.GetCustomAttributes(typeof(DisplayAttribute), true).SingleOrDefault();
                    }
                }
            }

            if (displayAttribute == null)
            {
                return null;
            }

            // Without a ResourceType, Name and Description are returned exactly as written in the
            // attribute and are not checked for emptiness.
            if (displayAttribute.ResourceType == null)
            {
                return new DisplayAttributeValues
                {
                    Name = displayAttribute.Name,
                    Description = displayAttribute.Description
                };
            }

            var resourceManager = new ResourceManager(displayAttribute.ResourceType);

            // Each text is used as a resource key. If the key is not found, GetString returns null
            // and the raw attribute text is kept. A null attribute text stays null and is never
            // looked up.
            var displayAttributeValues = new DisplayAttributeValues
                                         {
                                             Name = displayAttribute.Name != null ? resourceManager.GetString(displayAttribute.Name) ?? displayAttribute.Name : null,
                                             Description = displayAttribute.Description != null ? resourceManager.GetString(displayAttribute.Description) ?? displayAttribute.Description : null
                                         };

            // After lookup, both texts being null or whitespace is treated as a broken resource
            // reference and raised as InvalidOperationException, naming both keys.
            if (string.IsNullOrWhiteSpace(displayAttributeValues.Name) && string.IsNullOrWhiteSpace(displayAttributeValues.Description))
            {
                throw new InvalidOperationException($"Invalid resource: {displayAttribute.ResourceType}.{displayAttribute.Name} / {displayAttribute.ResourceType}.{displayAttribute.Description}/");
            }

            return displayAttributeValues;
        }

        /// <summary>
        /// Get the Description from a property on the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Returns the Description text from a DisplayAttribute.</returns>
        public static string GetDisplayDescription(Type type, string propertyName)
        {
            var values = GetDisplayAttributeValues(type, propertyName);

            return values?.Description;
        }

        /// <summary>
        /// Get the Description from a property on the specified type.
        /// </summary>
        /// <typeparam name="T">The type with the display attribute.</typeparam>
        /// <param name="expression">An expression to a property on the type.</param>
        /// <returns>Returns the Description text from a DisplayAttribute.</returns>
        public static string GetDisplayDescription<T>(Expression<Func<T, object>> expression)
        {
            var propertyInfo = GetLocalPropertyInfo(expression);

            return GetDisplayDescription(propertyInfo.Type, propertyInfo.PropertyName);
        }

        /// <summary>
        /// Get the Name from a property on the specified type.
        /// </summary>
        /// <typeparam name="T">The type with the display attribute.</typeparam>
        /// <param name="expression">An expression to a property on the type.</param>
        /// <returns>Returns the Name text from a DisplayAttribute.</returns>
        public static string GetDisplayName<T>(Expression<Func<T, object>> expression)
        {
            var propertyInfo = GetLocalPropertyInfo(expression);

            return GetDisplayName(propertyInfo.Type, propertyInfo.PropertyName);
        }

        /// <summary>
        /// Get the Name from a property on the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Returns the Name text from a DisplayAttribute.</returns>
        public static string GetDisplayName(Type type, string propertyName)
        {
            var values = GetDisplayAttributeValues(type, propertyName);

            return values?.Name;
        }

        /// <summary>
        /// Converts a lambda to the declaring type and property name by splitting its string form
        /// on dots. For x =&gt; x.Address.City, the body prints as "x.Address.City", and Skip(1)
        /// drops the parameter to leave ["Address", "City"]. "Address" is walked from T to the
        /// Address property's type, and "City" becomes the property name.
        /// </summary>
        private static LocalPropertyInfo GetLocalPropertyInfo<T>(Expression<Func<T, object>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            var type = typeof(T);

            // A value-type property is boxed to object, so the body arrives as Convert(x.Age). The
            // Convert node is unwrapped so that its printed form does not include the conversion.
            var splitted = (expression.Body.NodeType == ExpressionType.Convert || expression.Body.NodeType == ExpressionType.ConvertChecked ? (expression.Body as UnaryExpression)?.Operand : expression.Body).ToString().Split(".".ToCharArray()).Skip(1).ToArray();

            var memberExpressions = splitted.Take(splitted.Length - 1).ToArray();
            var propertyName = splitted.Last();

            Expression prevExpression = expression.Parameters[0];

            foreach (var memberExpression in memberExpressions)
            {
                var propertyInfo = type.GetProperty(memberExpression);

                prevExpression = Expression.Property(prevExpression, type.GetProperty(memberExpression));

                // Each step moves to the type of the property just walked, so the final type is
                // the one that declares propertyName.
                type = propertyInfo.PropertyType;
            }

            return new LocalPropertyInfo
                   {
                       Type = type,
                       PropertyName = propertyName
                   };
        }
    }

    /// <summary>
    /// Holds the resolved display texts. The setters are internal, so only code in this assembly
    /// fills them in.
    /// </summary>
    public class DisplayAttributeValues
    {
        public string Description
        {
            get; internal set;
        }

        public string Name
        {
            get; internal set;
        }
    }
}
