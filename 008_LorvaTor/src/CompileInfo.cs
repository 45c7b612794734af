/*
 * Compiles VB source text into an in-memory assembly and evaluates it by reflection. Compile
 * builds the assembly, creates MyNS.Dummy and caches its GetResult, SetPara, SetParaPara and
 * SetGlobalsPara methods, or shows the compiler errors and exits the application. GetResult makes
 * a fresh instance on each call, pushes parameter values, first-row field values and global values
 * into it through the three setters, then invokes its GetResult. Compile must run first because
 * GetResult reads the results it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.VisualBasic;
using System.Diagnostics;

namespace LorvaTor
{
    public class CompileInfo
    {

        public CompilerResults results;
        /// <summary>
        /// Column names in the order SetPara takes its arguments; when null or empty, SetPara is
        /// not called.
        /// </summary>
        public ArrayList arrCompiledFieldNames;
        private MethodInfo infoGetResult;
        private MethodInfo infoSetPara;
        private MethodInfo infoSetParaPara;
        private MethodInfo infoSetGlobalsPara;

        private object oInstance;
        private string expression;

        public void Compile(string vbSource)
        {

            // The CompilerVersion option picks the VB compiler toolset the provider uses.
            Dictionary<String, String> providerOptions = new Dictionary<String, String>
           {
               {"CompilerVersion","v3.5"}
           };

            CodeDomProvider provider = new VBCodeProvider(providerOptions);

            CompilerParameters compilerParams = new CompilerParameters();

            // An in-memory library gives a loaded CompiledAssembly directly, so CreateInstance can
            // run without a file on disk.
            compilerParams.GenerateInMemory = true;
            compilerParams.GenerateExecutable = false;
            // Named as the file is, for a compiler on a case-sensitive file system (Mono).
            compilerParams.ReferencedAssemblies.Add("System.dll");
            compilerParams.ReferencedAssemblies.Add("Microsoft.VisualBasic.dll");

            results = provider.CompileAssemblyFromSource(compilerParams,
               vbSource);

            // All error texts are joined, one per CRLF-ended line; the return matters because
            // Application.Exit does not stop execution at once, and without it CreateInstance
            // would run on a failed build.
            if (results.Errors.HasErrors)
            {
              
                string ErrorMsg="";
                foreach (CompilerError err in results.Errors)
                {
                    ErrorMsg = ErrorMsg + err.ErrorText + "\r\n";
                
                }
                MessageBox.Show(ErrorMsg, "Compiler Error");
                Application.Exit();
                return;
            }


          
            // Get an instance of the compiled object.
            oInstance = results.CompiledAssembly.CreateInstance("MyNS.Dummy");


            //cache method pointers as formatting can be called many times
            Type ot = oInstance.GetType();

            infoGetResult = ot.GetMethod("GetResult");
            infoSetPara = ot.GetMethod("SetPara");
            infoSetParaPara = ot.GetMethod("SetParaPara");
            infoSetGlobalsPara = ot.GetMethod("SetGlobalsPara");            
        }


        public object GetResult(DataTable dtFields, ArrayList arrParaValues, ArrayList arrGlobalValues)
        {
            try
            {



                // Get an instance of the compiled object.
                oInstance = results.CompiledAssembly.CreateInstance("MyNS.Dummy");


                // A new instance per call keeps class-level values from an earlier evaluation from
                // carrying over; the MethodInfo fields are re-read from its type.
                Type t = oInstance.GetType();

                
                infoGetResult = t.GetMethod("GetResult");
                infoSetPara = t.GetMethod("SetPara");
                infoSetParaPara = t.GetMethod("SetParaPara");
                infoSetGlobalsPara = t.GetMethod("SetGlobalsPara");




                //class level parameter variables
                if (arrParaValues.Count > 0)
                {
                    //functions need values in an array

                    object[] arr = new object[arrParaValues.Count];
                    // Invoke needs an object[] whose length equals the method's parameter count,
                    // so three values suit a SetParaPara with three parameters.
                    int i = 0;
                    foreach (object o in arrParaValues)
                    {
                        arr[i++] = o;
                    }

                    infoSetParaPara.Invoke(oInstance, arr);
                }




              


                //class level field variables
                if (arrCompiledFieldNames != null)
                {
                    if (arrCompiledFieldNames.Count > 0)
                    {

                        //functions need values in an array
                        object[] arr = new object[arrCompiledFieldNames.Count];

                        int i = 0;
                        foreach (string fieldName in arrCompiledFieldNames)
                        {
                            if (dtFields.Columns.Contains(fieldName))
                            {
                                int ordinal = dtFields.Columns[fieldName].Ordinal;
                                // Only row 0 is read; an empty table throws here and the catch
                                // returns null.
                                arr[i++] = dtFields.Rows[0][ordinal];
                            }
                            else
                            {
                                // A missing column leaves its slot null but still advances i, so
                                // for names A, X, B with X absent, arr is [A value, null, B value]
                                // and later values stay in place.
                                i++;
                            }
                        }

                        // Names are looked up in the order held by arrCompiledFieldNames, which
                        // must match the order of the SetPara parameters.
                        infoSetPara.Invoke(oInstance, arr);
                    }
                }




                //class level global variables
                if (arrGlobalValues.Count > 0)
                {
                    //functions need values in an array

                    object[] arr = new object[arrGlobalValues.Count];
                    // Same copy as for parameters, feeding SetGlobalsPara in list order.
                    int i = 0;
                    foreach (object o in arrGlobalValues)
                    {
                        arr[i++] = o;
                    }

                    infoSetGlobalsPara.Invoke(oInstance, arr);
                }

                



                //Invoke the GetResult method and return the result

                return infoGetResult.Invoke(oInstance, null);
            }
            catch (Exception e)
            {
                // Exceptions thrown inside the invoked VB code arrive wrapped in
                // TargetInvocationException, so the traced message is the wrapper's.
                Trace.TraceInformation(e.Message);
                                
                // A failure yields null, the same value a compiled GetResult could return itself.
                return null;
            }          
        }

    }
}
