// Stand-in for the lp_solve 5.5 .NET wrapper (lpsolve55.dll), which no registry serves.
// Written from IndustrialFAMSolve's calls: only the members it uses, each handed on by
// P/Invoke to the real solver library that Debian's lp-solve package installs.
// The callers keep an lp as an int, so the library's pointers stay here and their index is handed out.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace lpsolve55
{
    public static class lpsolve
    {
        const string Library = "/usr/lib/lp_solve/liblpsolve55.so";

        public enum lpsolve_constr_types
        {
            LE = 1,
            GE = 2
        }

        static readonly List<IntPtr> lps = new List<IntPtr>();

        // The original wrapper loads the library from this folder; here the library is found by its installed path.
        public static bool Init(string dllPath)
        {
            return true;
        }

        public static int make_lp(int rows, int columns)
        {
            lock (lps)
            {
                IntPtr lp = native_make_lp(rows, columns);
                // At its own default the library reports every solve on standard output, where a host writes its answer:
                // keep only critical messages.
                native_set_verbose(lp, 1);
                lps.Add(lp);
                return lps.Count - 1;
            }
        }

        public static bool set_col_name(int lp, int column, string new_name)
        {
            return native_set_col_name(Lp(lp), column, new_name) != 0;
        }

        public static string get_col_name(int lp, int column)
        {
            return Marshal.PtrToStringAnsi(native_get_col_name(Lp(lp), column));
        }

        public static bool set_obj_fn(int lp, double[] row)
        {
            return native_set_obj_fn(Lp(lp), row) != 0;
        }

        public static bool add_constraint(int lp, double[] row, lpsolve_constr_types constr_type, double rh)
        {
            return native_add_constraint(Lp(lp), row, (int)constr_type, rh) != 0;
        }

        public static int solve(int lp)
        {
            return native_solve(Lp(lp));
        }

        public static double get_objective(int lp)
        {
            return native_get_objective(Lp(lp));
        }

        public static bool get_variables(int lp, double[] var)
        {
            return native_get_variables(Lp(lp), var) != 0;
        }

        public static void set_maxim(int lp)
        {
            native_set_maxim(Lp(lp));
        }

        static IntPtr Lp(int lp)
        {
            lock (lps)
            {
                return lps[lp];
            }
        }

        [DllImport(Library, EntryPoint = "make_lp")]
        static extern IntPtr native_make_lp(int rows, int columns);
        [DllImport(Library, EntryPoint = "set_verbose")]
        static extern void native_set_verbose(IntPtr lp, int verbose);
        [DllImport(Library, EntryPoint = "set_col_name")]
        static extern byte native_set_col_name(IntPtr lp, int column, string new_name);
        [DllImport(Library, EntryPoint = "get_col_name")]
        static extern IntPtr native_get_col_name(IntPtr lp, int column);
        [DllImport(Library, EntryPoint = "set_obj_fn")]
        static extern byte native_set_obj_fn(IntPtr lp, double[] row);
        [DllImport(Library, EntryPoint = "add_constraint")]
        static extern byte native_add_constraint(IntPtr lp, double[] row, int constr_type, double rh);
        [DllImport(Library, EntryPoint = "solve")]
        static extern int native_solve(IntPtr lp);
        [DllImport(Library, EntryPoint = "get_objective")]
        static extern double native_get_objective(IntPtr lp);
        [DllImport(Library, EntryPoint = "get_variables")]
        static extern byte native_get_variables(IntPtr lp, [Out] double[] var);
        [DllImport(Library, EntryPoint = "set_maxim")]
        static extern void native_set_maxim(IntPtr lp);
    }
}
