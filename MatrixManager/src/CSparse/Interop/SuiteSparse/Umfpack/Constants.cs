namespace CSparse.Interop.SuiteSparse.Umfpack
{
    /// <summary>
    /// Each UMFPACK_ index here must equal the native library's header value, since a wrong number
    /// silently reads or writes another slot of the double arrays passed to it. Two arrays are
    /// indexed: Info, with UMFPACK_INFO (90) slots, and Control, with UMFPACK_CONTROL (20) slots.
    /// The same numbers recur in both, e.g. UMFPACK_STATUS and UMFPACK_PRL are both 0, so an index
    /// only has meaning together with its array. Info indices are not declared in numeric order
    /// (UMFPACK_NCOL is 16). The STRATEGY_, SCALE_ and ORDERING_ values are contents for a Control
    /// slot, not indices. Being const, all values are compiled into calling assemblies, which must
    /// be rebuilt after any change.
    /// </summary>
    public static class Constants
    {
        //------------------------------------------------------------------------
        // Common parameters for UMFPACK_*_symbolic
        //------------------------------------------------------------------------

        public const int

            //      Purpose of the factorization:
            PURPOSE_SYSTEM = 0,

                //Status flag for symmetry:
                SPARSEF_UNDEFINED = 0,
                SPARSEF_SYMMETRIC = 1,   //Matrix is symmetric

                //      Size of the Info array passed to UMFPACK_symbolic:
                UMFPACK_INFO = 90,

                //      Size of the Control array passed to UMFPACK_symbolic:
                UMFPACK_CONTROL = 20,

                //The Info array has fields with the following indices:
                UMFPACK_STATUS = 0,                //status result

                UMFPACK_NROW = 1,                  //the input matrix A is n_row-by-n_col
                UMFPACK_NCOL = 16,                 //with a total of nz entries in the list of indices
                UMFPACK_NZ = 2,

                UMFPACK_SIZE_OF_UNIT = 3,          //size in bytes of a basic unit of the LU file
                UMFPACK_SIZE_OF_INT = 4,           //size in bytes of an int
                UMFPACK_SIZE_OF_LONG = 5,          //size in bytes of an UF_long
                UMFPACK_SIZE_OF_POINTER = 6,        //size in bytes of a pointer
                UMFPACK_SIZE_OF_ENTRY = 7,         //size in bytes of a numerical entry.

                UMFPACK_NDENSE_ROW = 8,            //# of "dense" rows removed by umfpack
                UMFPACK_NEMPTY_ROW = 9,            //# of empty rows removed
                UMFPACK_NDENSE_COL = 10,           //# of "dense" columns removed
                UMFPACK_NEMPTY_COL = 11,           //# of empty columns removed

                UMFPACK_SYMBOLIC_DEFRAG = 12,

                UMFPACK_SYMBOLIC_PEAK_MEMORY = 13, // the peak memory usage (in Units) of the
                                                   // UMFPACK_symbolic routine

                UMFPACK_SYMBOLIC_SIZE = 14,        // the final size (in Units) of the Symbolic object

                UMFPACK_SYMBOLIC_TIME = 15,        // the CPU time (in seconds) required for the
                                                   // symbolic factorization

                UMFPACK_SYMBOLIC_WALLTIME = 17,    // the wall clock time (in seconds) required for the
                                                   // symbolic factorization

                UMFPACK_STRATEGY_USED = 18,        // This is UMFPACK_STRATEGY_SYMMETRIC if the symmetric
                                                   // strategy was used, and UMFPACK_STRATEGY_UNSYMMETRIC if
                                                   // the unsymmetric strategy was used.

                UMFPACK_ORDERING_USED = 19,        // the ordering used:
                                                   // UMFPACK_ORDERING_CHOLMOD (AMD and COLAMD)
                                                   // UMFPACK_ORDERING_AMD
                                                   // UMFPACK_ORDERING_GIVEN (given by the caller;
                                                   //      default is identity permutation)
                                                   // UMFPACK_ORDERING_METIS

                UMFPACK_QFIXED = 31,              // 1 if Q fixed, 0 otherwise
                UMFPACK_DIAG_PREFERRED = 32,      // 1 if diagonal pivoting attempted, 0 otherwise
                UMFPACK_PATTERN_SYMMETRY = 33,     // the symmetry of the pattern of the ordered matrix

                UMFPACK_NZ_A_PLUS_AT = 34,         // the number of off-diagonal nonzeros in S+S'
                UMFPACK_NZDIAG = 35,               //the number of entries on the diagonal of the matrix S

                //The remaining statistics are only relevant if the matrix has been factorized using
                //the symmetric strategy:

                UMFPACK_SYMMETRIC_LUNZ = 36,       // nnz(L) + nnz (U), excluding diagonal, not
                                                   // counting duplicate entries

                UMFPACK_SYMMETRIC_FLOPS = 37,      // the flop count for LU factorization

                UMFPACK_SYMMETRIC_NDENSE = 38,     // number of "dense" nodes in S+S'

                UMFPACK_SYMMETRIC_DMAX = 39,       // the maximum number of columns in any single L block

                UMFPACK_COL_SINGLETONS = 56,       // number of columns of A removed prior to factorization
                                                   // via a column-singleton pruning strategy

                UMFPACK_ROW_SINGLETONS = 57,       // number of rows of A removed prior to factorization via
                                                   // a row-singleton pruning strategy

                UMFPACK_N2 = 58,                   // size of S

                UMFPACK_S_SYMMETRIC = 59,          // 1 if S is square


                //Note that some statistics are computed for both UMFPACK_*_symbolic and UMFPACK_*_numeric.
                //The assertion ESTIMATE = ACTUAL holds if no pivoting is performed,
                // or if all pivots happen to fall along the diagonal.


                UMFPACK_NUMERIC_SIZE_ESTIMATE = 20,  // an estimate of the final size of the Numeric object,
                                                     // in Units

                UMFPACK_PEAK_MEMORY_ESTIMATE = 21,    // an estimate of the peak memory usage of UMFPACK (Units)

                UMFPACK_FLOPS_ESTIMATE = 22,          // an estimate of the flop count in the numeric factorization

                UMFPACK_LNZ_ESTIMATE = 23,            // an estimate of nnz (L), including the diagonal
                UMFPACK_UNZ_ESTIMATE = 24,            // an estimate of nnz (U), including the diagonal

                UMFPACK_VARIABLE_INIT_ESTIMATE = 25,  // estimated initial usage of Numeric->Memory

                UMFPACK_VARIABLE_PEAK_ESTIMATE = 26,  // estimated peak usage of Numeric->Memory

                UMFPACK_VARIABLE_FINAL_ESTIMATE = 27, // estimated final usage of Numeric->Memory

                UMFPACK_MAX_FRONT_SIZE_ESTIMATE = 28,  // estimated size of largest frontal matrix
                UMFPACK_MAX_FRONT_NROWS_ESTIMATE = 29, // estimated max # rows in any front
                UMFPACK_MAX_FRONT_NCOLS_ESTIMATE = 30, // estimated max # columns in any front

                //The following statistics are identical to the ones above.  The only difference
                // is that they are found in Info [UMFPACK_*], after a call to UMFPACK_numeric.
                //

                UMFPACK_NUMERIC_SIZE = 40,            // final size of Numeric object, in Units

                UMFPACK_PEAK_MEMORY = 41,             // actual peak memory usage (Units), even if
                                                      // garbage collection occurred

                UMFPACK_FLOPS = 42,                   // actual flop count

                UMFPACK_LNZ = 43,                     // actual nnz(L), including diagonal; can be
                                                      // smaller than the estimate

                UMFPACK_UNZ = 44,                     // actual nnz (U), including diagonal; can be
                                                      // smaller than the estimate

                UMFPACK_VARIABLE_INIT = 45,           // initial usage of Numeric->Memory

                UMFPACK_VARIABLE_PEAK = 46,           // peak usage of Numeric->Memory

                UMFPACK_VARIABLE_FINAL = 47,          // final usage of Numeric->Memory

                UMFPACK_MAX_FRONT_SIZE = 48,          // actual size of largest frontal matrix
                UMFPACK_MAX_FRONT_NROWS = 49,         // max # rows in any front at any stage
                UMFPACK_MAX_FRONT_NCOLS = 50,         // max # columns in any front at any stage

                UMFPACK_NUMERIC_DEFRAG = 60,          // # of garbage collections in UMFPACK_numeric
                UMFPACK_NUMERIC_REALLOC = 61,         // # of reallocations in UMFPACK_numeric
                UMFPACK_NUMERIC_COSTLY_REALLOC = 62,  // # of these reallocations that are costly
                UMFPACK_COMPRESSED_PATTERN = 63,      // # of integers used to hold the pattern L and U
                UMFPACK_LU_ENTRIES = 64,              // # of numerical entries in LU
                UMFPACK_NUMERIC_TIME = 65,            // the CPU time (in seconds) required for the
                                                      // numeric factorization
                UMFPACK_UDIAG_NZ = 66,                // the number of numerically nonzero entries on the
                                                      // diagonal of U

                UMFPACK_RCOND = 67,                   // a rough estimate of the condition number

                UMFPACK_WAS_SCALED = 68,              // the scaling used by UMFPACK_numeric

                UMFPACK_RSMIN = 69,                   // if the matrix was scaled, contains the smallest
                                                      // value of the scale factors
                UMFPACK_RSMAX = 70,                   // if the matrix was scaled, contains the largest
                                                      // value of the scale factors

                UMFPACK_UMIN = 71,                    // the smallest entry in U after factorization
                UMFPACK_UMAX = 72,                    // the largest entry in U after factorization

                UMFPACK_ALLOC_INIT_USED = 73,         // the initial allocation parameter used
                UMFPACK_FORCED_UPDATES = 74,          // the number of forced updates to the active submatrix

                UMFPACK_NUMERIC_WALLTIME = 75,        // the wall clock time (in seconds) required for the
                                                      // numeric factorization

                UMFPACK_NOFF_DIAG = 76,               // number of off-diagonal pivots selected

                UMFPACK_ALL_LNZ = 77,                 // excludes nz in pruned singletons, but includes
                                                      // zeros that are stored in the LU factors.
                UMFPACK_ALL_UNZ = 78,                 // excludes nz in pruned singletons, but includes
                                                      // zeros that are stored in the LU factors.
                UMFPACK_NZDROPPED = 79,               // nonzeros removed due to drop tolerance

                UMFPACK_IR_TAKEN = 80,                // # of iterative refinement steps taken
                UMFPACK_IR_ATTEMPTED = 81,            // # of iterative refinement steps attempted

                UMFPACK_OMEGA1 = 82,                  // sparse backward error estimate, omega1
                UMFPACK_OMEGA2 = 83,                  // sparse backward error estimate, omega2

                UMFPACK_SOLVE_FLOPS = 84,             // flop count for solve, not incl. iter. refinement

                UMFPACK_SOLVE_TIME = 85,              // the CPU time (in seconds) required for the solve step,
                                                      // not including iterative refinement time.

                UMFPACK_SOLVE_WALLTIME = 86,          // the wall clock time (in seconds) required for the
                                                      // solve step, not including iter. refinement time.

                //------------------------------------------------------------------------------

                UMFPACK_PRL = 0,                   // printing level

                UMFPACK_DENSE_ROW = 1,            // threshold for considering a row "dense"
                UMFPACK_DENSE_COL = 2,            // threshold for considering a col "dense"
                UMFPACK_BLOCK_SIZE = 4,           // dense matrix block size, for L and U (DGEMM/DGEMV)
                UMFPACK_STRATEGY = 5,             // auto, symmetric or unsymmetric.

                UMFPACK_ORDERING = 10,            // auto, amd, colamd, given, best, or metis
                UMFPACK_FIXQ = 13,                // >0: fix Q, <0: trial Q, =0: auto
                UMFPACK_AMD_DENSE = 14,           // for AMD and COLAMD; aggressive if less than 0
                UMFPACK_AGGRESSIVE = 19,          // aggresive absorption
                UMFPACK_SINGLETONS = 11,          // row/col singletons in symmetric strategy

                UMFPACK_PIVOT_TOLERANCE = 3,      // used in the unsymmetric strategy
                                                  // default: partial pivoting

                UMFPACK_ALLOC_INIT = 6,           // Initialize LU factors [k*(nnz(L)+nnz(U)) + (1+k)*n]

                UMFPACK_SYM_PIVOT_TOLERANCE = 15, // used in the symmetric strategy
                UMFPACK_SCALE = 16,               // row scaling: none, sum or max

                UMFPACK_FRONT_ALLOC_INIT = 17,    // Initialize frontal matrices when factorizing

                UMFPACK_DROPTOL = 18,              // entries with abs. value less than this are 
                                                   // removed from the LU factors.

                UMFPACK_IRSTEP = 7,                // max # of iterative refinement steps to attempt

                UMFPACK_COMPILED_WITH_BLAS = 8,    // rough guide to BLAS performance:
                                                   // 0: no BLAS being used; performance will be poor
                                                   // 1: BLAS in use, but with a low-performance 
                                                   // version of dgemm
                                                   // 2: a good BLAS library is being used by UMFPACK
                UMFPACK_STRATEGY_AUTO = 0,         // use symmetric for symmetric matrices and
                                                   // diag. entries present, otherwise unsymmetric
                UMFPACK_STRATEGY_UNSYMMETRIC = 1,  // COLAMD(A), unsymmetric pivoting, everything
                                                   // assembled in the frontal matrix
                UMFPACK_STRATEGY_OBSOLETE = 2,     // same as UMFPACK_STRATEGY_UNSYMMETRIC
                UMFPACK_STRATEGY_SYMMETRIC = 3,    // AMD(A+A'), no row singletons, prefer diag:

                UMFPACK_SCALE_NONE = 0,            // no scaling
                UMFPACK_SCALE_SUM = 1,             // default: divide each row by sum of abs. values
                UMFPACK_SCALE_MAX = 2,             // divide each row by max. abs. value in the row

                UMFPACK_ORDERING_CHOLMOD = 0,      // try AMD and COLAMD, pick best.
                UMFPACK_ORDERING_AMD = 1,
                UMFPACK_ORDERING_GIVEN = 2,       // if provided, else AMD
                UMFPACK_ORDERING_METIS = 3,
                UMFPACK_ORDERING_BEST = 4,        // try AMD, COLAMD, and METIS; pick best.
                UMFPACK_ORDERING_NONE = 5,        // natural ordering
                UMFPACK_ORDERING_USER = 6,        // user-provided Qinit

                // Defaults
                UMFPACK_DEFAULT_PRL = 1;

        /// <summary>
        /// Values for the Control slots of the same names. The symmetric strategy's pivot
        /// tolerance, 0.001, is a hundredth of the unsymmetric one, 0.1, so diagonal pivots are
        /// kept far more readily there.
        /// </summary>
        public const double
                UMFPACK_DEFAULT_DENSE_ROW = 0.2,
                UMFPACK_DEFAULT_DENSE_COL = 0.2,
                UMFPACK_DEFAULT_PIVOT_TOLERANCE = 0.1,
                UMFPACK_DEFAULT_SYM_PIVOT_TOLERANCE = 0.001;

        /// <summary>
        /// Block size is an int but goes into the double Control array through an implicit
        /// conversion, so 32 is stored as 32.0.
        /// </summary>
        public const int
                UMFPACK_DEFAULT_BLOCK_SIZE = 32;

        /// <summary>
        /// ALLOC_INIT feeds the size formula shown at UMFPACK_ALLOC_INIT. With k = 0.7, nnz(L) +
        /// nnz(U) estimated at 1000 and n = 100, the initial size is 0.7 * 1000 + 1.7 * 100 = 870.
        /// Both values are written into the double Control array.
        /// </summary>
        public const double
                UMFPACK_DEFAULT_ALLOC_INIT = 0.7,
                UMFPACK_DEFAULT_FRONT_ALLOC_INIT = 0.5;

        /// <summary>
        /// DEFAULT_SCALE and DEFAULT_STRATEGY are defined by reference, so they follow any change
        /// to UMFPACK_SCALE_SUM (1) or UMFPACK_STRATEGY_AUTO (0). IRSTEP 2 caps iterative
        /// refinement at two steps, and UMFPACK_IR_TAKEN in Info reports how many ran.
        /// </summary>
        public const int
                UMFPACK_DEFAULT_IRSTEP = 2,
                UMFPACK_DEFAULT_SCALE = UMFPACK_SCALE_SUM,
                UMFPACK_DEFAULT_STRATEGY = UMFPACK_STRATEGY_AUTO;

        /// <summary>
        /// Declared double although whole, to match the double Control slot UMFPACK_AMD_DENSE.
        /// </summary>
        public const double
                UMFPACK_DEFAULT_AMD_DENSE = 10;

        /// <summary>
        /// The default ordering is UMFPACK_ORDERING_AMD (1), not the 0 of UMFPACK_ORDERING_CHOLMOD,
        /// so a zeroed Control slot does not reproduce it. A drop tolerance of 0 removes nothing,
        /// since no absolute value is below 0. FIXQ 0 leaves the choice of Q automatic.
        /// </summary>
        public const int
                UMFPACK_DEFAULT_FIXQ = 0,
                UMFPACK_DEFAULT_AGGRESSIVE = 1,
                UMFPACK_DEFAULT_DROPTOL = 0,
                UMFPACK_DEFAULT_ORDERING = UMFPACK_ORDERING_AMD;

        /// <summary>
        /// C# has no implicit conversion from bool to double, so this value needs an explicit 1 or
        /// 0 before it goes into Control.
        /// </summary>
        public const bool
                UMFPACK_DEFAULT_SINGLETONS = true;

        /// <summary>
        /// Zero is success, positive codes are warnings and negative codes are errors, so a status
        /// below 0 marks failure. The error numbers have gaps, and UMFPACK_ERROR_internal_error
        /// sits apart at -911. The sys values below share this declaration and select which system
        /// a solve handles. For real matrices A' and A.' coincide, so UMFPACK_At and UMFPACK_Aat
        /// solve the same system.
        /// </summary>
        public const int
                // Status codes:
                UMFPACK_OK = 0,
                UMFPACK_WARNING_singular_matrix = 1,
                UMFPACK_WARNING_determinant_underflow = 2,
                UMFPACK_WARNING_determinant_overflow = 3,
                UMFPACK_ERROR_out_of_memory = (-1),
                UMFPACK_ERROR_invalid_Numeric_object = (-3),
                UMFPACK_ERROR_invalid_Symbolic_object = (-4),
                UMFPACK_ERROR_argument_missing = (-5),
                UMFPACK_ERROR_n_nonpositive = (-6),
                UMFPACK_ERROR_invalid_matrix = (-8),
                UMFPACK_ERROR_different_pattern = (-11),
                UMFPACK_ERROR_invalid_system = (-13),
                UMFPACK_ERROR_invalid_permutation = (-15),
                UMFPACK_ERROR_internal_error = (-911),
                UMFPACK_ERROR_file_IO = (-17),
                UMFPACK_ERROR_ordering_failed = (-18),




                //------------------------------------------------------------------------------
                // UMFPACK_*_numeric and UMFPACK_*_wsolve parameters
                //------------------------------------------------------------------------------

                // sys values for UMFPACK_*_*solve
                UMFPACK_A = 0,                    /* solve Ax=b   */
                UMFPACK_At = 1,                   /* solve A'x=b   */
                UMFPACK_Aat = 2,                  /* solve A.'x=b  */
                UMFPACK_Pt_L = 3,                 /* Pt*L*x=b      */
                UMFPACK_L = 4,                    /* L*x=b         */
                UMFPACK_Lt_P = 5,                 /* Lt*P*x=b      */
                UMFPACK_Lat_P = 6,                /* L.'*P*x=b     */
                UMFPACK_Lt = 7,                   /* Lt*x=b        */
                UMFPACK_Lat = 8,                  /* L.'*x=b       */
                UMFPACK_U_Qt = 9,                 /* U*Q'*x=b      */
                UMFPACK_U = 10,                   /* U*x=b         */
                UMFPACK_Q_Ut = 11,                /* Q*U'*x=b      */
                UMFPACK_Q_Uat = 12,               /* Q*U.'*x=b     */
                UMFPACK_Ut = 13,                  /* U'*x=b        */
                UMFPACK_Uat = 14;                 /* U.'*x=b       */
    }

}
