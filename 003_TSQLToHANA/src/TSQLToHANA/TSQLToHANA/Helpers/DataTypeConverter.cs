/*
 * Translates a parsed T-SQL type name into HANA type text on an Assembler. A first switch emits
 * the base type keyword, and then, if the parser recorded a precision, a second switch appends a
 * parenthesised length or precision and scale. Custom types pass through as their parsed text, and
 * any type kind that is not listed throws.
 */
using System;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Helpers
{
    internal class DataTypeConverter : GrammarNode
    {
        /// <summary>
        /// Parsed type node supplying the kind (ft), the optional precision and scale tokens, and
        /// the raw text used for custom types.
        /// </summary>
        private readonly TLz_TypeName _type;

        public DataTypeConverter(TLz_TypeName type)
        {
            _type = type;
        }

        public override void Assembly(Control.Assembler asm)
        {
            // Numeric and decimal both become DECIMAL, and XML becomes NCLOB; other kinds keep a
            // same-named keyword.
            switch (_type.ft)
            {
            case TLzFieldDataType.pfdType_Numeric:
                asm.AddToken("DECIMAL");
                break;
            case TLzFieldDataType.pfdType_NVarChar:
                asm.AddToken("NVARCHAR");
                break;
            case TLzFieldDataType.pfdType_XML:
                asm.AddToken("NCLOB");
                break;
            case TLzFieldDataType.pfdType_VarChar:
                asm.AddToken("VARCHAR");
                break;
            case TLzFieldDataType.pfdType_int:
                asm.AddToken("INTEGER");
                break;
            case TLzFieldDataType.pfdType_bigint:
                asm.AddToken("BIGINT");
                break;
            case TLzFieldDataType.pfdType_decimal:
                asm.AddToken("DECIMAL");
                break;
            case TLzFieldDataType.pfdType_Float:
                asm.AddToken("FLOAT");
                break;
            case TLzFieldDataType.pfdType_Date:
                asm.AddToken("DATE");
                break;
            case TLzFieldDataType.pfdTImestamp:
                asm.AddToken("TIMESTAMP");
                break;
            case TLzFieldDataType.pfdType_Time:
                asm.AddToken("TIME");
                break;
            case TLzFieldDataType.pfdCustom:
                // Custom types are emitted verbatim from the parser's text, with no mapping.
                asm.AddToken(_type.AsText);
                break;
            default:
                throw new System.Exception("Unknown datatype: " + _type.ft);
            }

            // Without a precision token no parentheses follow, so a plain int yields just INTEGER.
            if (_type._stPrecision != null)
            {
                var typePrecision = _type._stPrecision;
                string precision;
                // A MAX length token is replaced by 5000, so NVARCHAR(MAX) becomes NVARCHAR(5000).
                if (typePrecision.TokenType == TTokenType.ttwCompanyDefinedFunctionName &&
                    typePrecision.SourceCode.ToUpperInvariant() == "MAX")
                    precision = "5000";
                else
                    precision = typePrecision.SourceCode;

                switch (_type.ft)
                {
                case TLzFieldDataType.pfdType_VarChar:
                    asm.Add("(");
                    asm.Add(precision);
                    asm.Add(")");
                    break;
                case TLzFieldDataType.pfdType_NVarChar:
                    asm.Add("(");
                    asm.Add(precision);
                    asm.Add(")");
                    break;
                case TLzFieldDataType.pfdType_Numeric:
                case TLzFieldDataType.pfdType_decimal:
                    asm.Add("(");
                    asm.Add(precision);
                    // Scale is optional: DECIMAL(10,2) gives (10,2), while NUMERIC(10) gives (10).
                    if (_type._stScale != null)
                    {
                        asm.Add(",");
                        asm.Add(_type._stScale.SourceCode);
                    }
                    asm.Add(")");
                    break;
                // Any other kind with a precision, such as FLOAT(24), throws here after its
                // keyword was already added to asm.
                default:
                    throw new Exception("Unknown datatype: " + _type.ft);
                }
            }
        }
    }
}
