/*
 * Runs registered callbacks over and over on one background loop, pausing 500 ms between passes,
 * through one shared instance created when the type is first used. RunContinuous adds a callback
 * to a locked list. Each pass of the loop calls a snapshot of that list and drops any callback
 * that returns false. When the list is empty, the loop waits with no timeout. Cancelling the
 * shared token source wakes it, either to resume polling or, after the "Stop the communication
 * with drive" message, to end the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.PresentationLayer
{
    public class Scheduler : IScheduler
    {
        /// <summary>
        /// With RunContinuous, returning true keeps the callback for the next pass, and returning
        /// false removes it. A callback that throws is logged and kept.
        /// </summary>
        public delegate bool CallBackSchedulerStatus();

        //Stops the Scheduler
        public void StopScheduler(Object Obj)
        {
            try
            {
                // Cleared before cancelling, so once the loop wakes its while test fails and
                // ExecuteTasks returns instead of polling again.
                continueTimer = false;
                schedulerCancellationToken.Cancel();

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, "Error in Stopping Scheduler" + ex.Message);

            }
            finally
            {
                // Runs even if cancelling throws, so later stop messages no longer reach this
                // instance.
                MessagingCenter.Unsubscribe<object>(this, "Stop the communication with drive");
            }

        }

        /// Timer Delay 
        private int timerDelay;

        /// Flag to indicate wether timer is running
        private bool continueTimer = true;

        /// Listof Tasks to be executed
        private List<CallBackSchedulerStatus> SchedulerTaskList = new List<CallBackSchedulerStatus>();

        /// Token to cancel scheduler task
        private CancellationTokenSource schedulerCancellationToken = new CancellationTokenSource();

        //Scheduler Instance
        static Scheduler schedulerInstance = new Scheduler();

        private Scheduler()
        {
            MessagingCenter.Subscribe<object>(this, "Stop the communication with drive", StopScheduler);

            timerDelay = 500;
            // Started without being awaited, so the constructor returns at once and the loop runs
            // in the background until stopped.
            Task.Run(() => {
                ExecuteTasks();
            });

        }

        public static Scheduler GetInstance()
        {
            return schedulerInstance;
        }

        /// <summary>
        //Add the specified task to the Scheduler
        /// </summary>
        /// <param name="SubmittingTask"></param>
        public void RunContinuous(CallBackSchedulerStatus SubmittingTask)
        {
            bool isFirstTask;
            lock (SchedulerTaskList)
            {
                SchedulerTaskList.Add(SubmittingTask);
                isFirstTask = SchedulerTaskList.Count == 1;
            }
            // Only a first task needs a wake-up. An empty list leaves the loop in an endless
            // delay, so cancelling breaks it out. Otherwise the next pass, at most 500 ms away,
            // picks the new task up.
            if (isFirstTask)
                schedulerCancellationToken.Cancel();
        }


        /// <summary>
        /// Executes the Sceduled Tasks.
        /// </summary>
        private async void ExecuteTasks()
        {

            schedulerCancellationToken = new CancellationTokenSource();
            while (continueTimer)
            {
                try
                {
                    //Executes the Task if the Function return False, removes the task from the Task List.
                    Console.WriteLine("Continious Task Running");
                    CallBackSchedulerStatus[] taskSnapshot;
                    lock (SchedulerTaskList)
                    {
                        // Callbacks run on a copy so they can call RunContinuous without altering
                        // the list being enumerated. A task added during a pass first runs on the
                        // next pass.
                        taskSnapshot = SchedulerTaskList.ToArray();
                    }
                    foreach (var schedulertask in taskSnapshot)
                    {
                        bool keepTask;
                        try
                        {
                            keepTask = schedulertask();
                        }
                        catch (Exception taskEx)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, taskEx.Message);
                            keepTask = true;
                        }
                        if (!keepTask)
                        {
                            lock (SchedulerTaskList)
                            {
                                // List.Remove drops the first entry equal to this delegate, so a
                                // callback added twice loses one entry per false return.
                                SchedulerTaskList.Remove(schedulertask);
                            }
                        }
                    }

                    //Stop the the Task when the Task list is Empty.
                    lock (SchedulerTaskList)
                    {
                        // -1 is Timeout.Infinite for Task.Delay, so with no tasks the loop sleeps
                        // until the token is cancelled.
                        if (SchedulerTaskList.Count == 0)
                            timerDelay = -1;
                    }

                    await Task.Delay(timerDelay, schedulerCancellationToken.Token);
                }
                catch (OperationCanceledException ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + "OperationCancelledException");
                    schedulerCancellationToken?.Dispose();
                    schedulerCancellationToken = null;
                    // Example: the list empties and the delay becomes -1. RunContinuous then adds
                    // a task, the count is 1 and Cancel fires. This handler swaps in a fresh
                    // source and restores 500 ms, and the next pass runs the task.
                    schedulerCancellationToken = new CancellationTokenSource();
                    timerDelay = 500;
                }
                catch (Exception ex)
                {
                    // Other failures are logged and the loop goes round again at once, skipping
                    // the delay.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }


            }
        }
        /// <summary>
        /// Runs the task once.
        /// </summary>
        /// <param name="SubmittingTask">Submitting task.</param>
        public void RunOnce(CallBackSchedulerStatus SubmittingTask)
        {
            bool currentTaskStatus = false;

            try
            {
                // The callback runs on the thread pool and RunOnce returns without waiting. The
                // try therefore covers only scheduling the work, not the callback itself.
                Task.Run(() =>
                {
                    Console.WriteLine("Task Running");

                    //Call the submitted function and store the status
                    currentTaskStatus = SubmittingTask();
                }, schedulerCancellationToken.Token);
            }
            catch (OperationCanceledException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + "OperationCancelledException");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
    }
}
