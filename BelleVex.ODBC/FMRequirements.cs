/*
 * Checks that a database meets declared table and layout requirements and returns one readable
 * message for each deviation. CheckRequirements runs the ODBC check first and the Data API check
 * second, then merges both lists and drops duplicate messages. The ODBC check reads field metadata
 * for all required tables in one query and searches those rows per required field. The Data API
 * check fetches each layout's metadata separately. A null service yields a single message for its
 * check instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelleVex.ODBC
{
    public class FMRequirements
    {
        public List<FMTableRequirement> TableRequirements { get; } = new List<FMTableRequirement>();
        public List<FMLayoutRequirement> LayoutRequirements { get; } = new List<FMLayoutRequirement>();

        /// <summary>
        /// Both checks run every time, and the merged list keeps ODBC messages ahead of Data API
        /// ones.
        /// </summary>
        public async Task<List<String>> CheckRequirements(OdbcService odbcService, DapiService dapiService)
        {
            List<String> odbcIssues = await CheckOdbcRequirements(odbcService);
            List<String> dapiIssues = await CheckDapiRequirements(dapiService);
            return odbcIssues.Union(dapiIssues).ToList();
        }

        private async Task<List<String>> CheckOdbcRequirements(OdbcService odbcService)
        {
            List<String> retVal = new List<string>();
            if (odbcService != null)
            {
                // Builds one OR condition per required table, doubling single quotes, so a table
                // named Sales'Q1 becomes 'Sales''Q1'.
                string whereClause = String.Join(" OR ", TableRequirements.Select(x => "TableName='" + x.TableName?.Replace("'", "''") + "'"));
                string query = "SELECT TableName,FieldName,FieldType FROM FileMaker_Fields WHERE " + whereClause;
                FMTable result = await odbcService.GetEntities(query);
                foreach (FMTableRequirement tableRequirement in TableRequirements)
                {
                    // The table-missing message appears only when the query returned no rows at
                    // all; if another required table matched, an absent table instead yields one
                    // missing-field message per required field.
                    if (result != null && result.Records?.Count > 0)
                    {
                        // RequiredFields must be set on each table requirement before this runs;
                        // each entry maps a field name to its expected type.
                        foreach (KeyValuePair<String, FMFieldType> requiredField in tableRequirement.RequiredFields)
                        {
                            // A field matches only when both the table name and field name equal
                            // the requirement exactly; the metadata rows must contain TableName
                            // and FieldName columns (SQL names, so in any case) or First throws.
                            FMRecord record = result.Records.FirstOrDefault(x => (x.AsDataValues.First(z => z.Key.Name.Equals("TableName", StringComparison.OrdinalIgnoreCase)).Value?.Equals(tableRequirement.TableName) ?? false) && (x.AsDataValues.First(y => y.Key.Name.Equals("FieldName", StringComparison.OrdinalIgnoreCase)).Value?.Equals(requiredField.Key) ?? false));
                            if (record != null)
                            {
                                // The FieldType cell is read as text; a null or non-string value
                                // is reported as an unknown type rather than compared.
                                string fieldType = record.AsDataValues.First(x => x.Key.Name.Equals("FieldType", StringComparison.OrdinalIgnoreCase)).Value as String;
                                if (fieldType != null)
                                {
                                    // The metadata type name is converted through FMField.GetType
                                    // and compared with the required enum value.
                                    if (FMField.GetType(fieldType) != requiredField.Value)
                                    {
                                        retVal.Add($"Field '{requiredField.Key}' in table '{tableRequirement.TableName}' should be of type '{requiredField.Value}' but is '{FMField.GetType(fieldType)}'");
                                    }
                                }
                                else
                                {
                                    retVal.Add($"Field '{requiredField.Key}' in table '{tableRequirement.TableName}' should be of type '{requiredField.Value}' but is '<unknown>'");
                                }
                            }
                            else
                            {
                                retVal.Add("Field '" + requiredField.Key + "' is missing in table '" + tableRequirement.TableName + "'");
                            }
                        }
                    }
                    else
                    {
                        retVal.Add("Table '" + tableRequirement.TableName + "' is missing");
                    }
                }
            }
            else
            {
                retVal.Add("Unable to check ODBC requirements as ODBC service could not be created!");
            }
            return retVal;
        }

        private async Task<List<String>> CheckDapiRequirements(DapiService dapiService)
        {
            List<String> retVal = new List<string>();
            if (dapiService != null)
            {
                foreach (FMLayoutRequirement layoutRequirement in LayoutRequirements)
                {
                    // Each layout costs one metadata request, and the requests are made one after
                    // another.
                    DapiResponse result = await dapiService.GetLayoutMetadata(layoutRequirement.LayoutName);
                    // A layout counts as found only if the first message carries code "0"; a null
                    // response or an empty message list is reported as a missing layout.
                    if (result != null && result.Messages?.Any() == true && result.Messages.First().Code == "0")
                    {
                        if (result.ResponseInfo?.FieldMetaData?.Any() == true)
                        {
                            foreach (KeyValuePair<String, FMFieldType> requiredField in layoutRequirement.RequiredFields)
                            {
                                // Names are matched exactly, case included, and only the first
                                // metadata entry with that name is used.
                                DapiFieldMetadata requiredDapiField = result.ResponseInfo.FieldMetaData.FirstOrDefault(x => x.Name == requiredField.Key);
                                if (requiredDapiField != null)
                                {
                                    // A global field is reported even when its type matches, and
                                    // its type is then not checked.
                                    if (!requiredDapiField.Global)
                                    {
                                        // Types are compared by name ignoring case, so the enum
                                        // value Text matches a reported type of text.
                                        if (requiredDapiField.DataType.ToLower() != requiredField.Value.ToString().ToLower())
                                        {
                                            retVal.Add($"Field '{requiredField.Key}' on layout '{layoutRequirement.LayoutName}' should be of type '{requiredField.Value}' but is '{requiredDapiField.DataType}'");
                                        }
                                    }
                                    else
                                    {
                                        retVal.Add($"Field '{requiredField.Key}' on layout '{layoutRequirement.LayoutName}' is a global field");
                                    }
                                }
                                else
                                {
                                    retVal.Add("Field '" + requiredField.Key + "' is missing on layout '" + layoutRequirement.LayoutName + "'");
                                }
                            }
                        }
                        else
                        {
                            retVal.Add("Layout '" + layoutRequirement.LayoutName + "' has no fields");
                        }
                    }
                    else
                    {
                        retVal.Add("Layout '" + layoutRequirement.LayoutName + "' is missing");
                    }
                }
            }
            else
            {
                retVal.Add("Unable to check DataAPI requirements as DataAPI service could not be created!");
            }
            return retVal;
        }
    }
}
