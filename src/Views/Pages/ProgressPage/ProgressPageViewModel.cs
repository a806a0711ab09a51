/*
 * Turns engine progress events into a single Progress percentage for the progress page. The phase
 * count reported by the engine is stored, and cache and execute percentages are tracked
 * separately. Each update adds the two and divides the sum by the phase count. PropertyChanged is
 * raised only when the result changes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NLog;
using Application = System.Windows.Application;

namespace MireBex.Views.Pages.ProgressPage
{
    public sealed class ProgressPageViewModel : PageViewModel
    {
        /// <summary>
        /// Number of apply phases from ApplyPhaseCount. Every progress calculation divides by it,
        /// so it must be set before any cache or execute event arrives.
        /// </summary>
        private int phaseCount;
        private int cacheProgress;
        private int executeProgress;
        private int progress;

        public ProgressPageViewModel() : this(null)
        {
        }

        public ProgressPageViewModel(MainViewModel mainViewModel) : base(mainViewModel)
        {
            // Without a main view model, no handlers are attached and Progress stays 0.
            if (mainViewModel == null)
            {
                return;
            }

            mainViewModel.Bootstrapper.Progress += Bootstrapper_Progress;
            mainViewModel.Bootstrapper.ApplyPhaseCount += Bootstrapper_ApplyPhaseCount;
            mainViewModel.Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
            mainViewModel.Bootstrapper.CacheAcquireComplete += Bootstrapper_CacheAcquireComplete;
            mainViewModel.Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only logged; this overall percentage does not feed Progress.
        /// </summary>
        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            logger.Debug($"Bootstrapper_Progress OverallPercentage: {e.OverallPercentage}");
        }

        private void Bootstrapper_ApplyPhaseCount(object sender, ApplyPhaseCountArgs e)
        {
            logger.Debug($"Bootstrapper_ApplyPhaseCount PhaseCount: {e.PhaseCount}");
            this.phaseCount = e.PhaseCount;
        }

        private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            logger.Debug($"Bootstrapper_CacheAcquireProgress OverallPercentage: {e.OverallPercentage}");
            this.cacheProgress = e.OverallPercentage;
            // Integer division: with 2 phases, cache at 60 and execute at 0 gives 60 / 2 = 30.
            this.Progress = (this.cacheProgress + this.executeProgress) / this.phaseCount;
        }

        private void Bootstrapper_CacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            logger.Debug("Bootstrapper_CacheAcquireComplete");
            // Completion sets the cache share to 100 even if the last progress event reported
            // less.
            this.cacheProgress = 100;
            this.Progress = (this.cacheProgress + this.executeProgress) / this.phaseCount;
        }

        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            logger.Debug($"Bootstrapper_ExecuteProgress OverallPercentage: {e.OverallPercentage}");
            this.executeProgress = e.OverallPercentage;
            // With 2 phases, cache 100 and execute 45 gives 145 / 2 = 72, rounded down.
            this.Progress = (this.cacheProgress + this.executeProgress) / this.phaseCount;
        }

        public int Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                if (this.progress != value)
                {
                    this.progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }
    }
}
