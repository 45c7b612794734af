/*
 * Turns a report expression into a compiled Visual Basic class and evaluates it against a fields
 * table, report parameter values and report globals. ParseReportParameters rewrites each
 * Parameters, Fields and Globals reference into a VB variable name. It fills the string fields
 * with the declarations, argument lists and assignments that CompileParsedExpression pastes into a
 * VB template, and it gathers the parameter and global values. Compiled code is cached on the
 * ReportInstance under the raw expression text. Every entry point parses first, then reuses the
 * cached CompileInfo or compiles, and Execute passes the fields table and gathered values to
 * GetResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;

namespace LorvaTor
{
    public class Expression
    {
        /// <summary>
        /// Raw expression text as written in the report; it is both the input to parsing and the
        /// key into reportinstance.cacheCompilerResults.
        /// </summary>
        public string expression="";
        /// <summary>
        /// Expression after rewriting, e.g. "=Fields!Amount.Value" becomes "=varAmount"; this text
        /// is placed after GetResult in the VB template.
        /// </summary>
        private string parsed_expression = "";

        /// <summary>
        /// Field placeholders. Like the parameter and globals strings below, reset at each parse.
        /// </summary>
        private string str_declarations = "";
        private string str_para = "";
        private string str_assign = "";

        /// <summary>
        /// Parameter placeholders.
        /// </summary>
        private string str_para_declarations = "";
        private string str_para_para = "";
        private string str_para_assign = "";

        /// <summary>
        /// Globals placeholders: "Dim vargX" lines, the "paragN as Object" argument list for
        /// SetGlobalsPara and the "vargX = paragN" assignments, filled by the Globals! branch of
        /// the parse.
        /// </summary>
        private string str_globals_declarations = "";
        private string str_globals_para = "";
        private string str_globals_assign = "";

        private ReportInstance reportinstance = null;
        private DataTable dtFields = null;

        /// <summary>
        /// Names of fields referenced with the Value property, in first-seen order; handed to the
        /// CompileInfo after compiling.
        /// </summary>
        private System.Collections.ArrayList arrCompiledFieldNames = null;
        /// <summary>
        /// One value per distinct known parameter name, in the order the parse first met them,
        /// which is also the order of the parapN arguments in SetParaPara's list.
        /// </summary>
        private System.Collections.ArrayList arrParaValues = null;
        /// <summary>
        /// One value per distinct global name, in the same order as the paragN arguments in
        /// SetGlobalsPara's list.
        /// </summary>
        private System.Collections.ArrayList arrGlobalValues = null;
        
        /// <summary>
        /// Compiled code for the current expression, either just built or taken from the report
        /// instance's cache; null until one of these happens.
        /// </summary>
        CompileInfo compileinfo = null;


        /// <summary>
        /// The report instance supplies the parameters, the custom code, the current report for
        /// globals and the compile cache; with this constructor the expression field must be set
        /// before compiling.
        /// </summary>
        public Expression(ref ReportInstance reportinstance)
        {
            this.reportinstance = reportinstance;
        }
        public Expression(ref ReportInstance reportinstance, string expr)
        {
            this.reportinstance = reportinstance;
            this.expression = expr;
        }
        /// <summary>
        /// This overload also takes the fields table that Execute passes to the compiled code.
        /// </summary>
        public Expression(ref ReportInstance reportinstance, string expr_fmt, DataTable dtFields)
        {
            this.reportinstance = reportinstance;
            this.expression = expr_fmt;
            this.dtFields = dtFields;
        }

        /// <summary>
        /// Parses every time, even on a cache hit, because the parameter and global values are
        /// gathered during the parse and must be current; only the compilation is skipped. para
        /// receives each known ReportParameter the expression refers to, once.
        /// </summary>
        public object CompileAndExecute(out Collection<ReportParameter> para)
        {
            parsed_expression = ParseReportParameters(out para);
            if (reportinstance.cacheCompilerResults.ContainsKey(this.expression))
            {
                compileinfo = reportinstance.cacheCompilerResults[this.expression];
            }
            else
            {
                CompileParsedExpression(parsed_expression);
            }

            return Execute();
        }
        /// <summary>
        /// Same as the other overload but drops the list of referenced parameters; it reads the
        /// cache without a null check, so a report instance is required here.
        /// </summary>
        public object CompileAndExecute()
        {
            Collection<ReportParameter> para;
            parsed_expression = ParseReportParameters(out para);
            if (reportinstance.cacheCompilerResults.ContainsKey(this.expression))
            {
                compileinfo = reportinstance.cacheCompilerResults[this.expression];
            }
            else
            {
                CompileParsedExpression(parsed_expression);
            }

            return Execute();
        }
        /// <summary>
        /// Prepares compileinfo without running it, so Execute(DataTable) can then be called
        /// repeatedly with different tables; with no report instance the cache is skipped and the
        /// code is always compiled.
        /// </summary>
        public void Compile()
        {
            Collection<ReportParameter> para;
            parsed_expression = ParseReportParameters(out para);
            if (reportinstance!=null && reportinstance.cacheCompilerResults.ContainsKey(this.expression))
            {
                compileinfo = reportinstance.cacheCompilerResults[this.expression];
            }
            else
            {
                CompileParsedExpression(parsed_expression);
            }
            return;
        }

        /// <summary>
        /// Swaps in a new fields table and evaluates the already compiled code against it; no parse
        /// or compile happens here.
        /// </summary>
        public object Execute(DataTable dtFields)
        {
            this.dtFields = dtFields;

            return Execute();
        }

        /// <summary>
        /// Returns null when no CompileInfo has been set, for example when an empty expression made
        /// CompileParsedExpression return early; otherwise the result of GetResult with the current
        /// fields table and the values from the last parse.
        /// </summary>
        public object Execute()
        {
            if (compileinfo == null)
                return null;

            return compileinfo.GetResult(this.dtFields,this.arrParaValues,this.arrGlobalValues);

        
        }

        /// <summary>
        /// True for the characters that may appear in an object type, name or property; the
        /// scanners use it to find where such an identifier starts and ends.
        /// </summary>
        private bool IsLetterOrDigitOrUnderscore(char k)
        {

            if (Char.IsLetterOrDigit(k) || k == '_')
            {
                return true;
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Walks the expression once, character by character, handling two syntaxes:
        /// Parameters("name").prop and Type!name.prop. Each distinct name becomes a variable (varp,
        /// var or varg plus the name) with a declaration, an argument and an assignment, and
        /// parameters and globals also get a value. Every occurrence of the same reference text is
        /// replaced at once. All placeholder strings and value lists are reset first, so the result
        /// reflects only this expression.
        /// </summary>
        public string ParseReportParameters(out Collection<ReportParameter> paras)
        {
            paras = new Collection<ReportParameter>();

            string parsed_expression = this.expression;
 
            str_declarations = "";
            str_para = "";
            str_assign = "";
            str_para_declarations = "";
            str_para_para = "";
            str_para_assign = "";
            str_globals_declarations = "";
            str_globals_para = "";
            str_globals_assign = "";

            arrCompiledFieldNames = new System.Collections.ArrayList();
            arrParaValues = new System.Collections.ArrayList();
            arrGlobalValues = new System.Collections.ArrayList();

            // One counter numbers the generated arguments of all three kinds, so in
            // "=Fields!A.Value + Parameters!P.Value" the field gets para0 and the parameter
            // parap1.
            int param_count = 0;

            // Compared against upper-cased text, so detection ignores case; the prefix is 12
            // characters long.
            string prefix_params="PARAMETERS(\"";
            try
            {
                for (int index = 0; index < expression.Length; index++)
                {
                    // The 12-character window ending at index is compared, so a match means index
                    // sits on the opening quote and the name starts at index + 1.
                    if (index >= prefix_params.Length) {	
                        if (expression.Substring(index - (prefix_params.Length - 1), prefix_params.Length).ToUpper() == prefix_params) {
                            string para = "";
                            int i = index + 1;

                            // The name runs up to the closing quote.
                            while (expression[i] != '\"')
                            {
                                para = para + expression[i++];
                            }

                            string property = "";
                            // The three increments step over the closing quote, the ')' and the
                            // '.', leaving i on the first character of the property.
                            i++;
                            i++;
                            i++;

                            int temp = i;
                            char k = expression[i];

                            while (IsLetterOrDigitOrUnderscore(k))
                            {
                                temp = temp + 1;
                                if (temp >= expression.Length)
                                    break;
                                k = expression[temp];
                            }

                            // Example: for Parameters("Year").Value the name is Year and the
                            // property is Value.
                            property = expression.Substring(i, temp - i);

                            if (reportinstance != null && reportinstance.ReportParameters.Contains(para))
                            {
                                int ord = reportinstance.ReportParameters.IndexOf(para);
                                ReportParameter rp = reportinstance.ReportParameters[ord] as ReportParameter;

                                // The replacement text is built with this exact spelling, so only
                                // the Parameters("name").prop spelling is replaced, even though
                                // detection ignored case.
                                string orig_param = String.Format("Parameters(\"{0}\").{1}", para, property);
                                // Only the first reference to a given parameter name declares its
                                // variable and records a value; later identical references were
                                // already rewritten by the Replace below.
                                if (!str_para_declarations.Contains("Dim varp" + para + "\r\n"))
                                {
                                    str_para_declarations += String.Format("Dim varp{0}\r\n", para);
                                    if (str_para_para.Length > 0)
                                        str_para_para += ", ";
                                    str_para_para += String.Format("parap{0} as Object", param_count);
                                    str_para_assign += String.Format("varp{0} = parap{1}\r\n", para, param_count);
                                    param_count++;

                                    object res = null;


                                    // Several values become one string such as "{A,B}", a single
                                    // value is passed as the object itself, and no values leave
                                    // null.
                                    if (property.ToUpper() == "VALUE")
                                    {
                                        ReportParameter.ParameterResult pr = rp.GetValue();
                                        if (pr.values.Count > 1)
                                        {
                                            int i1 = 0;
                                            string[] arrvalues = new string[pr.values.Count];
                                            foreach (object o in pr.values)
                                            {
                                                arrvalues[i1++] = o.ToString();
                                            }
                                            res = "{" + string.Join(",", arrvalues) + "}";
                                        }
                                        else
                                            if (pr.values.Count == 1)
                                                res = pr.values[0];
                                    }
                                    // Labels are switched to the STRING data type before they are
                                    // read, and their list is flattened the same way as values.
                                    if (property.ToUpper() == "LABEL")
                                    {
                                        rp.DataType = "STRING";
                                        System.Collections.ArrayList arr = rp.GetLabel();
                                        if (arr.Count > 1)
                                        {
                                            int i1 = 0;
                                            string[] arrvalues = new string[arr.Count];
                                            foreach (object o in arr)
                                            {
                                                arrvalues[i1++] = o.ToString();
                                            }
                                            res = "{" + string.Join(",", arrvalues) + "}";
                                        }
                                        else
                                            if (arr.Count == 1)
                                                res = arr[0];


                                    }
                                    // Added even when the property is neither Value nor Label, so
                                    // the value list stays aligned with the declared arguments;
                                    // the entry is then null.
                                    arrParaValues.Add(res);
                                    parsed_expression = parsed_expression.Replace(orig_param, "varp" + para);
                                }

                                if (!paras.Contains(rp))
                                    paras.Add(rp);
                            }
                            else
                            {
                                // A parameter the report instance doesn't know, or any parameter
                                // when there is no report instance, is replaced by the VB empty
                                // string literal "" and is not added to paras.
                                string orig_param = String.Format("Parameters(\"{0}\").{1}", para, property);
                                parsed_expression = parsed_expression.Replace(orig_param, "\"\"");
                            }

                        }
                    }
                        // Runs for every character, including those just matched as part of a
                        // Parameters(" prefix; only '!' is acted on.
                        char c = expression[index];

                        switch (c)
                        {
                            case '!':
                                string obj_type="";
                                // Walks backwards from the character before '!' over identifier
                                // characters. Example: in "=Fields!Amount.Value" the '!' is at
                                // position 7, the walk stops on the '=' at position 0, and
                                // obj_type is Substring(1, 6), "Fields".
                                int i=index-1;
                                char k = expression[i];
                                int temp=i;
                                while (IsLetterOrDigitOrUnderscore(k))
                                {
                                    if (temp <= -1)
                                        break;
                                    k = expression[temp -1];
                                    temp = temp - 1;
                                }
                                obj_type = expression.Substring(temp +1, i -temp );
                                
                                string para="";
                                // Reads the name after '!': in the example above it starts at
                                // position 8 and stops at the '.' at 14, giving "Amount".
                                i=index+1;
                                k = expression[i];

                                temp = i;
                                k = expression[i];

                                while (IsLetterOrDigitOrUnderscore(k))
                                {
                                    temp = temp + 1;

                                    if (temp >= expression.Length)
                                        break;
                                    k = expression[temp];
                                }
				
                                para = expression.Substring (i,temp -i);

                                string property="";
                                // Skips one character, the '.', to reach the property name.
                                // A name at the very end (Globals!ReportName) has no property.
                                i=Math.Min(temp+1, expression.Length);
                                k = i < expression.Length ? expression[i] : ' ';
                                temp = i;

                                while (IsLetterOrDigitOrUnderscore(k))
                                {
                                    temp = temp + 1;
                                    if (temp >= expression.Length)
                                        break;
                                    k = expression[temp];
                                }

                                // In the example the property starts at position 15 and runs to
                                // the end of the text, giving "Value".
                                property = expression.Substring(i, temp - i);
                                // Type comparisons ignore case, but the text to replace is rebuilt
                                // from the characters as written, so Replace matches the same
                                // spelling.
                                if (obj_type.ToUpper() == "PARAMETERS")
                                {
                                    if (reportinstance != null && reportinstance.ReportParameters.Contains(para))
                                    {
                                        int ord = reportinstance.ReportParameters.IndexOf(para);
                                        ReportParameter rp = reportinstance.ReportParameters[ord] as ReportParameter;

                                        // Same steps as the Parameters("name") branch, sharing its
                                        // varp variables, its duplicate check and its value list.
                                        string orig_param = String.Format("{0}!{1}.{2}", obj_type, para, property);
                                        if (!str_para_declarations.Contains("Dim varp" + para + "\r\n"))
                                        {
                                            str_para_declarations += String.Format("Dim varp{0}\r\n", para);
                                            if (str_para_para.Length > 0)
                                                str_para_para += ", ";
                                            str_para_para += String.Format("parap{0} as Object", param_count);
                                            str_para_assign += String.Format("varp{0} = parap{1}\r\n", para, param_count);
                                            param_count++;

                                            object res = null;


                                            if (property.ToUpper() == "VALUE")
                                            {
                                                ReportParameter.ParameterResult pr = rp.GetValue();
                                                if (pr.values.Count > 1)
                                                {
                                                    int i1 = 0;
                                                    string[] arrvalues = new string[pr.values.Count];
                                                    foreach (object o in pr.values)
                                                    {
                                                        arrvalues[i1++] = o.ToString();
                                                    }
                                                    res = "{" + string.Join(",", arrvalues) + "}";
                                                }
                                                else
                                                    if (pr.values.Count == 1)
                                                        res = pr.values[0];
                                            }
                                            if (property.ToUpper() == "LABEL")
                                            {
                                                rp.DataType = "STRING";
                                                System.Collections.ArrayList arr = rp.GetLabel();
                                                if (arr.Count > 1)
                                                {
                                                    int i1 = 0;
                                                    string[] arrvalues = new string[arr.Count];
                                                    foreach (object o in arr)
                                                    {
                                                        arrvalues[i1++] = o.ToString();
                                                    }
                                                    res = "{" + string.Join(",", arrvalues) + "}";
                                                }
                                                else
                                                    if (arr.Count == 1)
                                                        res = arr[0];
                                            }
                                            arrParaValues.Add(res);
                                            parsed_expression = parsed_expression.Replace(orig_param, "varp" + para);
                                        }

                                        if (!paras.Contains(rp))
                                            paras.Add(rp);
                                    }
                                    else
                                    {
                                        string orig_param = String.Format("{0}!{1}.{2}", obj_type, para, property);
                                        parsed_expression = parsed_expression.Replace(orig_param, "\"\"");
                                    }
	
                                }
                                // Field references get a variable and an argument but no value in
                                // this class; only their names are kept.
                                if (obj_type.ToUpper() == "FIELDS") {
                                    string orig_field = string.Format("{0}!{1}.{2}", obj_type, para, property);

                                    if (!str_declarations.Contains("Dim var" + para + "\r\n"))
                                    {
                                        str_declarations += string.Format("Dim var{0}\r\n", para);
                                        if (str_para.Length > 0)
                                            str_para += ", ";
                                        str_para += string.Format("para{0} as Object", param_count);
                                        str_assign += string.Format("var{0} = para{1}\r\n", para, param_count);
                                        param_count++;

                                        // Only Value references add the name to
                                        // arrCompiledFieldNames; the variable and argument are
                                        // created for any property.
                                        if (property.ToUpper() == "VALUE")
                                        {
                                            arrCompiledFieldNames.Add(para);

                                        }


                                        parsed_expression = parsed_expression.Replace(orig_field, "var" + para);
                                    }
				
                                }
                                // Globals need a report instance; without one the reference stays
                                // in the text as written. Each Globals reference calls GetReport
                                // again before the lookup, even when the same global was seen
                                // earlier.
                                if (reportinstance!=null && obj_type.ToUpper() == "GLOBALS")
                                {

                                    // first re-read the report to get fresh latest values
                                    Program.ssrs.GetReport(this.reportinstance.CurrentRIReport, SubscribeType.None);

                                    string res = FindGlobal(para);

                                    // Globals have no property, so the replaced text is just
                                    // Type!name, e.g. Globals!ReportName becomes vargReportName.
                                    string orig_global = string.Format("{0}!{1}", obj_type, para);

                                    if (!str_globals_declarations.Contains("Dim varg" + para + "\r\n"))
                                    {
                                        str_globals_declarations += string.Format("Dim varg{0}\r\n", para);
                                        if (str_globals_para.Length > 0)
                                            str_globals_para += ", ";
                                        str_globals_para += string.Format("parag{0} as Object", param_count);
                                        str_globals_assign += string.Format("varg{0} = parag{1}\r\n", para, param_count);
                                        param_count++;

                                        arrGlobalValues.Add(res);

                                        parsed_expression = parsed_expression.Replace(orig_global, "varg" + para);
                                    }
				
                                }
                                break;
                        }
                }
            }
            catch(System.Exception ex)
            {
                // Any exception ends the scan: the message is traced and the expression comes back
                // rewritten only up to that point.
                System.Diagnostics.Trace.TraceInformation(ex.Message);
            }
            return parsed_expression;

        }

        /// <summary>
        /// Only ReportName and ReportFolder, in any case, are known. They come from the current
        /// report's Name property (exact case) and Path property (any case); any other name, or a
        /// missing property, gives "".
        /// </summary>
        private string FindGlobal(string globalName)
        {
            string res = "";

            if (globalName.ToUpper()== "REPORTNAME")
            {

                foreach (ReportService.Property prop in reportinstance.CurrentRIReport.properties)
                {
                    if (prop.Name == "Name")
                    {
                        res = prop.Value;
                        break;
                    }
                }
            }
            else
            if (globalName.ToUpper() == "REPORTFOLDER")
            {
                foreach (ReportService.Property prop in reportinstance.CurrentRIReport.properties)
                {
                    if (prop.Name.ToUpper() == "PATH")
                    {
                        res = prop.Value;
                        break;
                    }
                }

            }
            return res;

        }

        /// <summary>
        /// Fills the VB template and compiles it into a new CompileInfo, then stores it in the
        /// report instance's cache under the raw expression text. The placeholder strings read here
        /// are those left by the last ParseReportParameters call, so a parse must come first. An
        /// empty expression compiles nothing and leaves compileinfo as it was.
        /// </summary>
        private void CompileParsedExpression(string expr)
        {
            if (expr.Length == 0)
                return;

            try
            {


            // Placeholders: {0}, {2} and {3} hold the field declarations, arguments and
            // assignments; {4} to {6} the same for parameters; {7} to {9} for globals. {1} is the
            // rewritten expression, and {10} is the report's own code inside class MyCode,
            // reachable through the Code member. This is a String.Format pattern, so any literal
            // brace added must be doubled. "GetResult {1}" relies on the expression starting with
            // '=', giving for example GetResult =varAmount.
            string vb_code = @"
    Option Strict off

    Imports System
    Imports System.Math
    Imports Microsoft.VisualBasic
    Imports Microsoft.VisualBasic.Strings

    'Imports System.String
    'Imports System.Xml
    'Imports System.Data
    'Imports System.Collections.Generic
    'Imports System.Linq
    

    Namespace MyNS
        Class Fields

            Sub New(ByVal SomeValue As String)


            End Sub

            ' Define a local variable to store the property value. 
            Private PropertyValues As String()
            ' Define the default property. 
            Default Public Property Prop1(ByVal Index As String) As Fields
                Get
                    Return Me
                End Get
                Set(ByVal Value As Fields)
                    If PropertyValues Is Nothing Then
                        ' The array contains Nothing when first accessed. 
                        ReDim PropertyValues(0)
                    Else
                        ' Re-dimension the array to hold the new element. 
                        ReDim Preserve PropertyValues(UBound(PropertyValues) + 1)
                    End If
                    'PropertyValues(Index) = Value
                End Set
            End Property

            Public Value As String

        End Class

        Class Field

            Sub New(ByVal SomeValue As String)


            End Sub

            ' Define a local variable to store the property value. 
            Private PropertyValues As String()
            ' Define the default property. 
            Default Public Property Prop1(ByVal Index As String) As Field
                Get
                    Return Me
                End Get
                Set(ByVal Value As Field)
                    If PropertyValues Is Nothing Then
                        ' The array contains Nothing when first accessed. 
                        ReDim PropertyValues(0)
                    Else
                        ' Re-dimension the array to hold the new element. 
                        ReDim Preserve PropertyValues(UBound(PropertyValues) + 1)
                    End If
                    'PropertyValues(Index) = Value
                End Set
            End Property

            Public Value As String

        End Class

        Class MyCode
            {10}
        End Class

        Class Dummy
            dim Code as new MyCode

            {0}
            {4}
            {7}
    
            Public Function GetResult() as Object
                
                GetResult {1}
                'GetResult = test1

            End Function

            Public Function SetPara({2})
                'test1 = p1
                {3}
            End Function

            Public Function SetParaPara({5})
                'test1 = p1
                {6}
            End Function

            Public Function SetGlobalsPara({8})
                'test1 = g1
                {9}
            End Function
        End Class
    End Namespace
    ";

            string _vb_codepiece = "";
            if (reportinstance != null && reportinstance.ReportCode.Length > 0)
            {
                _vb_codepiece = reportinstance.ReportCode;
            }
            // Multi-line expressions get the VB line continuation " _" so they stay a single
            // statement after GetResult.
            expr = expr.Replace("\r\n", " _\r\n");

            string code = String.Format(vb_code, str_declarations, expr, str_para, str_assign, str_para_declarations, str_para_para, str_para_assign, str_globals_declarations, str_globals_para, str_globals_assign, _vb_codepiece);

            compileinfo = new CompileInfo();
            compileinfo.Compile(code);

            // The field names from this parse travel with the compiled code, so a later cache hit
            // reuses this list too.
            compileinfo.arrCompiledFieldNames = arrCompiledFieldNames;

            if (reportinstance != null)
            {
                // An entry already present under the same text is kept.
                if (!reportinstance.cacheCompilerResults.ContainsKey(this.expression))
                    reportinstance.cacheCompilerResults.Add(this.expression, this.compileinfo); 
            }

            }
            catch (Exception e)
            {
                // Compile and formatting errors are traced and also written to the error log.
                System.Diagnostics.Trace.TraceInformation(e.Message);
                Program.Log(e);
            }

        }

        
    }
}
