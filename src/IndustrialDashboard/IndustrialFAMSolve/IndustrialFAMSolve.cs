/*
 * Finds the least-cost mix of materials that meets composition aims by building and solving a
 * linear program with lp_solve. Input arrives either as a DataSet or as ready-made lists, and
 * either constructor then runs simplex immediately. A DataSet's first table holds the aims and its
 * second the materials, and GetNormalizedRows flattens each into column-name dictionaries. Each
 * material becomes one column with its Cost as objective coefficient, and each bounded aim adds GE
 * or LE rows over the material property named by its Symbol. The solved amounts and total cost are
 * left in matrixColumns and matrix, and any failure's message in MsgLog, read through
 * GetMessageLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using WidgetInterface;
using lpsolve55;

namespace IndustrialDashboard
{
    [Serializable]
    public class IndustrialFAMSolve : IWidget
    {
        /// <summary>
        /// Total cost from the last successful solve, also copied as the final entry of matrix.
        /// </summary>
        double objectiveResult;

        /// <summary>
        /// One dictionary per aim row; simplex reads its Symbol, minAIM and maxAIM keys, where a
        /// null limit means no bound on that side.
        /// </summary>
        private List<Dictionary<string, Object>> aims
        {
            get;
            set;
        }
        /// <summary>
        /// One dictionary per material row; simplex reads Name, Cost and one key per aim Symbol.
        /// </summary>
        private List<Dictionary<string, Object>> materials { get; set; }
        private string message { get; set; }
        /// <summary>
        /// Holds the exception message from a failed simplex run; stays empty when the run
        /// succeeds.
        /// </summary>
        string MsgLog = "";
        double[] result = null;
        /// <summary>
        /// Parallel to matrix: material names followed by "Result Cost", so both have columns
        /// entries once simplex succeeds.
        /// </summary>
        public string[] matrixColumns;
        public string[] matrix;
        public int columns;

        public IndustrialFAMSolve()
        {

        }

        public IndustrialFAMSolve(DataSet ds)
        {
            getTables(ds);
            simplex();
        }

        public IndustrialFAMSolve(List<Dictionary<string, Object>> aims, List<Dictionary<string, Object>> materials)
        {
            this.aims = aims;
            this.materials = materials;
            simplex();
        }

        /// <summary>
        /// lp_solve minimizes by default and bounds each column below at zero. Example: materials A
        /// (Cost 10, C 0.3) and B (Cost 20, C 0.8) with aim C minAIM 0.5 give row {0, 0.3, 0.8} GE
        /// 0.5 and objective {0, 10, 20}; B costs 25 per unit of C against about 33.3 for A, so the
        /// result is A 0, B 0.625, Result Cost 12.5.
        /// </summary>
        public void simplex()
        {
            
            try
            {
                lpsolve.Init(@"D:\Projects\NorriTix\1501AKS-ITD\1501_FerroAlloysModel\Bin");
                //Declaration of variables
                int lp;
                int numOfAIM = aims.Count;
                int numOfMaterials = materials.Count;

                // Starts with zero rows and one column per material; lp_solve columns are 1-based,
                // so index 0 of every array passed below is left at 0.
                lp = lpsolve.make_lp(0, numOfMaterials);
                //Sets the column names
                for (int c = 1; c < numOfMaterials+1; c++)
                {
                    lpsolve.set_col_name(lp,c, Convert.ToString(materials[c-1]["Name"]));
                }
                double[] row = new double[numOfMaterials + 1];
                double[] costs = new double[numOfMaterials + 1];
                costs[0] = 0;
                for (int i = 1; i < (numOfMaterials + 1); i++)
                {
                    costs[i] = Convert.ToDouble(materials[i-1]["Cost"]);
                }
                lpsolve.set_obj_fn(lp, costs);
                //Sets the restrictions
                for (int f = 0; f < numOfAIM; f++)
                {
                    // Aims with neither limit add no constraint; an aim with both adds two rows
                    // sharing the same coefficients.
                    if (aims[f]["minAIM"] != null || aims[f]["maxAIM"] != null)
                    {
                        row[0] = 0;
                        for (int c = 1; c < (numOfMaterials + 1); c++)
                        {
                            string symbol = Convert.ToString(aims[f]["Symbol"]);
                            // A material with a null value for the property counts as 0; a Symbol
                            // missing from the material's keys throws and ends the run through the
                            // catch below.
                            row[c] = (materials[c - 1][symbol] != null)? Convert.ToDouble(materials[c - 1][symbol]) : 0;
                        }
                        if (aims[f]["minAIM"] != null)
                        {
                            lpsolve.add_constraint(lp, row, lpsolve.lpsolve_constr_types.GE, Convert.ToDouble(aims[f]["minAIM"]));
                        }
                        if (aims[f]["maxAIM"] != null)
                        {
                            lpsolve.add_constraint(lp, row, lpsolve.lpsolve_constr_types.LE, Convert.ToDouble(aims[f]["maxAIM"]));
                        }
                        row = new double[(numOfMaterials + 1)];
                    }
                
                }
                // Any non-zero result, such as infeasible or unbounded, aborts before the result
                // arrays are reassigned, so they keep their earlier values.
                if (lpsolve.solve(lp) != 0) // 0: optimal
                    throw new UserException("The aims have no optimal mix of these materials.");
                objectiveResult = lpsolve.get_objective(lp);
                System.Diagnostics.Debug.WriteLine("Objective value: " + objectiveResult);
                result = new double[numOfMaterials];
                // get_variables fills one value per column in column order, so result[j] belongs
                // to column j+1.
                lpsolve.get_variables(lp, result);
                columns = numOfMaterials + 1;
                matrix = new string[numOfMaterials +1];
                matrixColumns = new string[numOfMaterials + 1];
                matrixColumns[numOfMaterials] = "Result Cost";
                matrix[numOfMaterials] = Convert.ToString(objectiveResult);

                for (int j = 0; j < numOfMaterials; j++)
                {
                    System.Diagnostics.Debug.WriteLine(lpsolve.get_col_name(lp, j + 1) + ": " + result[j]);
                    matrixColumns[j] = lpsolve.get_col_name(lp, j + 1);
                    matrix[j] = Convert.ToString(result[j]);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the null reference when aims or materials were never
                // loaded, are reduced to their message here instead of propagating.
                MsgLog = ex.Message;
            }
        }

        /// <summary>
        /// Solves a fixed two-variable maximization with three LE constraints and writes the
        /// objective and values only to debug output; failures are swallowed.
        /// </summary>
        public void simplexDemo()
        {
          
            try
            {
                lpsolve.Init(@"D:\Projects\DevUser\lpsolve32");
                int lp;//Crea el apuntador
                int Ncol = 2;
                lp = lpsolve.make_lp(0, Ncol);

                lpsolve.set_col_name(lp, 1, "x");
                lpsolve.set_col_name(lp, 2, "y");
                lpsolve.add_constraint(lp, new double[] { 0, 120, 210 }, lpsolve.lpsolve_constr_types.LE, 15000);
                lpsolve.add_constraint(lp, new double[] { 0, 110, 30 }, lpsolve.lpsolve_constr_types.LE, 4000);
                lpsolve.add_constraint(lp, new double[] { 0, 1, 1 }, lpsolve.lpsolve_constr_types.LE, 75);
                lpsolve.set_obj_fn(lp, new double[] { 0, 143, 60 });
                lpsolve.set_maxim(lp);
                lpsolve.solve(lp);
                System.Diagnostics.Debug.WriteLine("Objective value: " + lpsolve.get_objective(lp));

                double[] result = new double[Ncol];
                lpsolve.get_variables(lp, result);
                for (int i = 0; i < Ncol; i++)
                {
                    System.Diagnostics.Debug.WriteLine(lpsolve.get_col_name(lp, i + 1) + ": " + result[i]);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fills aims from table 0 and materials from table 1 only when table 0 has both columns
        /// and rows; otherwise both lists stay as they were, which for a new instance is unset.
        /// </summary>
        public void getTables(DataSet ds)
        {
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Columns.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        aims = GetNormalizedRows(ds.Tables[0]);
                        materials = GetNormalizedRows(ds.Tables[1]);
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            }
            else
            {
            }

        }

        public string GetMessageLog
        {
            get
            {
                return MsgLog;
            }
        }


        /// <summary>
        /// Converts each row into a dictionary keyed by column name, replacing DBNull with null so
        /// callers can test for missing values with != null; any error yields null instead of a
        /// partial list.
        /// </summary>
        private List<Dictionary<string, Object>> GetNormalizedRows(DataTable dt)
        {
            try
            {
                List<Dictionary<string, Object>> rows = new List<Dictionary<string, Object>>();

                Array.ForEach(dt.Select(), delegate(DataRow row)
                {
                    Dictionary<string, Object> dict = new Dictionary<string, Object>();
                    foreach (DataColumn col in dt.Columns)
                        dict.Add(col.ColumnName, row.IsNull(col) ? null : row[col]);
                    rows.Add(dict);
                });

                return rows;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh instance, so loading and solving happen in its constructor and the
        /// returned object's GetMessageLog reports any failure.
        /// </summary>
        public Object GenerateResponse(DataSet ds)
        {
            return new IndustrialFAMSolve(ds);
        }

        /// <summary>
        /// Returns an empty ExcelChunk without reading document.
        /// </summary>
        public ExcelChunk GetExcelChunk(Stream document)
        {
            return new ExcelChunk();
        }

        public object GetPDFChunk(Stream document)
        {
            return null;
        }
    }
}
