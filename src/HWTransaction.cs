/*
 * Runs a delegate inside a Revit transaction, sub-transaction or transaction group and closes it
 * according to the outcome. Each wrapper starts, checks the returned status and runs the delegate.
 * It then commits, rolls back or assimilates and checks the status again. On any exception it
 * rolls back what is still open, regenerates the document if it is still modifiable and rethrows;
 * ProcessStatusSilently alone returns Error instead. The variants differ in the failures
 * preprocessor attached before Start, in whether a bool from the delegate chooses commit or
 * rollback, and in what they return.
 */
using System;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using SybeZa.RevitTool;

namespace SybeZa
{
    /// <summary>
    /// All members are static: each call builds, checks and ends its own Revit transaction object,
    /// and none is kept between calls.
    /// </summary>
    public class HWTransaction
    {
        /// <summary>
        /// Run needs TFun because it hands Fun's result back as an object; the VTFun overloads have
        /// nothing to return.
        /// </summary>
        public delegate Object TFun();
        public delegate void VTFun();

        public static void test_delegate(Document curDoc)
        {
            int xx = 0;
            TFun tFun = () =>
            {
                MessageBox.Show(xx.ToString());
                return false;
            };
        }

        /// <summary>
        /// Runs Fun inside a transaction and returns its result; any exception rolls back,
        /// regenerates and is rethrown.
        /// </summary>
        public static Object Run(Document curDoc, string TransName, TFun Fun)
        {
            // The initial object is only returned if Fun throws nothing; it is overwritten by
            // Fun's result.
            Object obj = new Object();

            // Each call makes its own transaction, and TransName is the label it carries, for
            // example in the undo list.
            Transaction trans = new Transaction(curDoc, TransName);
            // Start is checked outside the try here, so a failed start throws straight to the
            // caller without reaching the rollback and regenerate path.
            TransactionStatus trans_status = trans.Start();
            if (trans_status != TransactionStatus.Started)
                throw new Exception("开启Transaction失败");
            try
            {
                // Fun runs while the transaction is open, so its model changes fall inside it; if
                // Fun throws, Commit is skipped and the catch undoes them.
                obj = Fun();
                // Commit can end in a status other than Committed, for example when failures found
                // at commit roll the transaction back; that outcome is raised as an exception.
                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");
                // The result is returned only after a Committed status, so a caller never receives
                // a value from rolled-back work.
                return obj;
            }
            catch(Exception ex)
            {
                // Regenerate after rollback keeps derived model data consistent for later callers; it needs an
                // open transaction, which only an outer transaction still gives.
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
        }

        /// <summary>
        /// Runs Fun in a sub-transaction, which needs an already open outer transaction on curDoc.
        /// </summary>
        public static void ProcessSubTransaction(Document curDoc, string TransName, VTFun Fun)
        {
            SubTransaction trans = new SubTransaction(curDoc);

            try
            {
                // Start sits inside the try here, unlike in Run, so a failed start also reaches
                // the catch; the status there is not Started, so nothing is rolled back.
                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启SubTransaction失败");

                Fun();

                // A committed sub-transaction stays provisional: rolling back the outer
                // transaction still removes Fun's changes.
                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭SubTransaction异常");
            }
            catch (Exception ex)
            {
                // The status guard limits RollBack to a sub-transaction that is still Started;
                // after a Commit that did not succeed, the status has already moved on.
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                // Because a sub-transaction implies an open outer transaction, the document is
                // normally still modifiable here and Regenerate does run.
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// bAddProgress currently changes nothing; all its branches are empty.
        /// </summary>
        public static void Process(Document curDoc, string TransName, VTFun Fun, bool bAddProgress = false)
        {
            Transaction trans = new Transaction(curDoc, TransName);
            if (bAddProgress == true)
            {
            }

            try
            {
                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                // A transaction is open on curDoc while Fun runs, so Fun edits the model directly
                // or through sub-transactions; starting another Transaction inside it fails.
                Fun();

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");

                if (bAddProgress == true)
                {
                }
            }
            catch(Exception ex)
            {
                if (bAddProgress == true)
                {
                }

                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// 模拟执行事务，执行后回滚
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="TransName"></param>
        /// <param name="Fun"></param>
        public static void ProcessSilentlyToCalcualteAndRollBack(Document curDoc, string TransName, VTFun Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                // The preprocessor is attached before Start, so it is in place for every failure
                // the transaction processes, including those at its end.
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                RollBackFailuresPreprocessor preprocessor = new RollBackFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                Fun();

                // RollBack is the normal end here: every change Fun made is undone, so anything
                // Fun computes from the modified model must be stored inside Fun before this line.
                trans_status = trans.RollBack();
                if (trans_status != TransactionStatus.RolledBack)
                    throw new Exception("回滚Transaction异常");
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// Fun's return value decides the outcome: true commits, false rolls back without an
        /// exception.
        /// </summary>
        public static void Process(Document curDoc, string TransName, Func<bool> Fun)
        {
            // Start, Fun and both closes share one try, so a bad status anywhere is rolled back
            // and rethrown just like an exception from Fun.
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                bool bFinished = Fun();

                // A true result leads to Commit and a false one to RollBack; an exception from Fun
                // bypasses both and goes to the catch.
                if (bFinished == true)
                {
                    trans_status = trans.Commit();
                    if (trans_status != TransactionStatus.Committed)
                        throw new Exception("关闭Transaction异常");
                }
                else
                {
                    // The method returns nothing, so a caller that needs to know which branch ran
                    // must record it itself, for example from Fun.
                    trans_status = trans.RollBack();
                    if (trans_status != TransactionStatus.RolledBack)
                        throw new Exception("回滚Transaction异常");
                }
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// Groups the transactions Fun opens so they commit as one undo step; an exception rolls
        /// back all of them.
        /// </summary>
        public static void ProcessGroup(Document curDoc, string TransName, VTFun Fun)
        {
            // Transactions that Fun starts and closes while the group is open become members of
            // the group.
            TransactionGroup trans = new TransactionGroup(curDoc, TransName);

            try
            {
                // Start fails, for example, while a transaction is already open on curDoc, since a
                // group cannot begin inside one.
                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启TransactionGroup失败");

                Fun();
                
                // Always true here, since a non-started status already threw above.
                if(trans_status == TransactionStatus.Started)
                {
                    // Assimilate merges the members into one transaction named after the group and
                    // reports Committed on success.
                    trans_status = trans.Assimilate();
                    if (trans_status != TransactionStatus.Committed)
                        throw new Exception("关闭TransactionGroup异常");
                }
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// Installs the warning-handling preprocessor on an existing transaction; returns false
        /// instead of throwing if that fails.
        /// </summary>
        public static bool SetTransactionSilently(ref Transaction Trans)
        {
            // Trans is never reassigned, so the ref only passes the same object; a null Trans
            // throws on the first call and yields false.
            try
            {
                FailureHandlingOptions failOpt = Trans.GetFailureHandlingOptions();
                MyFailuresPreprocessor preprocessor = new MyFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                Trans.SetFailureHandlingOptions(failOpt);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 静默执行事务
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="TransName"></param>
        /// <param name="Fun"></param>
        public static void ProcessSilently(Document curDoc, string TransName, VTFun Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                // Same flow as Process, but MyFailuresPreprocessor is attached before Start, so it
                // sees the failures this transaction raises.
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                MyFailuresPreprocessor preprocessor = new MyFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                Fun();

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// 静默执行事务
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="TransName"></param>
        /// <param name="Fun"></param>
        public static void ProcessSilently_ProcessErrorByRoollBack(Document curDoc, string TransName, VTFun Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                // Only the preprocessor differs from ProcessSilently: RollBackFailuresPreprocessor
                // is used instead of MyFailuresPreprocessor.
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                RollBackFailuresPreprocessor preprocessor = new RollBackFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                Fun();

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");
            }
            catch(Exception ex)
            {
                //批量插入时出现异常，数据会全部回滚掉
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }
        /// <summary>
        /// 静默执行事务
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="TransName"></param>
        /// <param name="Fun"></param>
        public static void ProcessSilently(Document curDoc, string TransName, Action<Transaction> Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                MyFailuresPreprocessor preprocessor = new MyFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                // Fun gets the open transaction itself. If Fun commits or rolls it back, the
                // Commit below throws, the status guard skips RollBack, and the exception reaches
                // the caller.
                Fun(trans);

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }
        /// <summary>
        /// 静默执行事务
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="TransName"></param>
        /// <param name="Fun"></param>
        public static void ProcessSilently(Document curDoc, string TransName, Func<bool> Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                MyFailuresPreprocessor preprocessor = new MyFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                // Same bool contract as Process(Document, string, Func<bool>), with
                // MyFailuresPreprocessor attached.
                bool bFinished = Fun();

                if (bFinished == true)
                {
                    trans_status = trans.Commit();
                    if (trans_status != TransactionStatus.Committed)
                        throw new Exception("关闭Transaction异常");
                }
                else
                {
                    trans_status = trans.RollBack();
                    if (trans_status != TransactionStatus.RolledBack)
                        throw new Exception("回滚Transaction异常");
                }
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }

        /// <summary>
        /// Returns true on commit; every failure is rethrown rather than returned as false.
        /// </summary>
        public static bool ProcessSilentlyReturnStatus(Document curDoc, string TransName, VTFun Fun)
        {
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                MyFailuresPreprocessor preprocessor = new MyFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                // Same setup as ProcessSilently; only the success path returns a value.
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                Fun();

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭Transaction异常");
                return true;
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                //本方法一定返回错误，由外面的流程统一控制数据修改
                throw ex;
            }
        }

        /// <summary>
        /// Never throws for failures inside Fun: they become Error after rollback, while false from
        /// Fun gives RolledBack.
        /// </summary>
        public static TransactionStatus ProcessStatusSilently(Document curDoc, string TransName, Func<bool> Fun)
        {
            // RollBackFailuresPreprocessor is used here, as in the calculate-and-rollback variant
            // and in ProcessSilently_ProcessErrorByRoollBack.
            Transaction trans = new Transaction(curDoc, TransName);

            try
            {
                FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
                RollBackFailuresPreprocessor preprocessor = new RollBackFailuresPreprocessor();
                failOpt.SetFailuresPreprocessor(preprocessor);
                trans.SetFailureHandlingOptions(failOpt);

                TransactionStatus trans_status = trans.Start();
                // A failed Start is thrown inside the try, so it also ends as Error rather than as
                // an exception.
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启Transaction失败");

                bool bFinished = Fun();

                if (bFinished == true)
                {
                    trans_status = trans.Commit();
                    if (trans_status != TransactionStatus.Committed)
                        throw new Exception("关闭Transaction异常");

                    return TransactionStatus.Committed;
                }
                else
                {
                    trans_status = trans.RollBack();
                    if (trans_status != TransactionStatus.RolledBack)
                        throw new Exception("回滚Transaction异常");

                    return TransactionStatus.RolledBack;
                }
            }
            catch(Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();

                // The exception itself is dropped here; only the Error status reaches the caller.
                return TransactionStatus.Error;
            }
        }

        /// <summary>
        /// Returns Committed on success; other outcomes throw after rollback.
        /// </summary>
        public static TransactionStatus SubTransaction(Document curDoc, VTFun Fun)
        {
            // Inside this class, SubTransaction in the declaration and after new still names the
            // Revit type, because type-name lookup ignores the method of the same name.
            SubTransaction trans = new SubTransaction(curDoc);

            try
            {
                TransactionStatus trans_status = trans.Start();
                if (trans_status != TransactionStatus.Started)
                    throw new Exception("开启SubTransaction失败");

                Fun();

                trans_status = trans.Commit();
                if (trans_status != TransactionStatus.Committed)
                    throw new Exception("关闭SubTransaction异常");

                // Always Committed at this point, since any other status threw above.
                return trans_status;
            }
            catch (Exception ex)
            {
                if (trans.GetStatus() == TransactionStatus.Started) trans.RollBack();
                if (curDoc.IsModifiable) curDoc.Regenerate();
                throw ex;
            }
        }
    }
}
