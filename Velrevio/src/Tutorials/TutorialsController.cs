/*
 * Builds the tutorials video screen: a fixed list of eight videos, a retry command and two
 * visibility strings that switch between an embedded browser and an error panel. Initialize shows
 * a loader and tests reachability with a DNS lookup of the video host on a background task. Then,
 * on the UI scheduler, it hides the loader, fills the view model and activates the view in its
 * region. Selecting and showing a video each pass over the shared Videos list to update per-item
 * flags. Showing also swaps SourceUrl, but only after a fresh DNS check succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Tutorials.ViewModels;
using Velrevio.Common;
using Velrevio.Tutorials.Views;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using System.Threading.Tasks;
using System.Net;
using Microsoft.Practices.Prism.Commands;
namespace Velrevio.Tutorials
{
    public class TutorialsController
    {
        IUnityContainer container;
        IEventAggregator eventAggregator;
        private IRegionService regionService;
        private TutorialsViewModel viewModel;
        private const string VIDEOS_REGION = "TutorialsVideoRegion";
        private const string EXAMPLES_REGION = "TutorialsExampleRegion";
        /// <summary>
        /// Shared by every command closure and by CheckConnection; it is created in Initialize, so
        /// all of them depend on Initialize having run first.
        /// </summary>
        private VideosViewModel videosVM;
        private const string VIDEO_NR1 = "http://www.youtube.com/embed/gO5B1378P54";
        private const string VIDEO_NR2 = "http://www.youtube.com/embed/rR3NhE8fBs8";
        private const string VIDEO_NR3 = "http://www.youtube.com/v/r1qql0z7Wl0";
        private const string VIDEO_NR4 = "http://www.youtube.com/embed/kO5B1338P54";
        private const string VIDEO_NR5 = "http://www.youtube.com/embed/kO5B8338P54";
        private const string VIDEO_NR6 = "http://www.youtube.com/embed/rR3NhE8fBs8?rel=0&amp;autoplay=1";
        private const string VIDEO_NR7 = "http://www.youtube.com/embed/kO5B8898P54";
        private const string VIDEO_NR8 = "http://www.youtube.com/embed/aO4B1338P54";
        /// <summary>
        /// Last reachability result; InitializeComponents reads it to pick which panel is visible.
        /// </summary>
        bool ifConnection = false;

        public TutorialsController(IUnityContainer container, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.container = container;
            viewModel = new TutorialsViewModel();

        }
        public void Initialize()
        {
            videosVM = new VideosViewModel();
            VideosView view = new VideosView();
            eventAggregator.GetEvent<ShowLoaderEvent>().Publish("Loading tutorials...");
            // Dns.GetHostEntry is a blocking call, so it runs off the UI thread. The continuation
            // runs on the UI scheduler because it touches view models and activates the view.
            Task<bool>.Factory.StartNew(() =>
            {

                return CheckConnection();

            }).ContinueWith(a =>
            {
                eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

                if (a.Result == false)
                {
                    ifConnection = false;
                }
                else
                {
                    ifConnection = true;
                }
    

             // The retry command is attached before the list and visibility are set; its
             // can-execute check always returns true, so retry stays enabled.
             videosVM.RetryButtonCommand = new DelegateCommand(() => RetryButtonExecute(), () => CanShowVideoExecute());
                    InitializeViewModels();
                    InitializeComponents();
                regionService.ActivateView(view, VIDEOS_REGION, videosVM);

            }, Velrevio.Common.SynchronizationContext.UIScheduler);
        }

        #region Videos

        /// <summary>
        /// For each video v handed to the lambda, a selected v is deselected whether or not it is
        /// the clicked one, and the clicked video is selected only if it was not. Example: with A
        /// selected, clicking B gives A false and B true; clicking A while it is selected leaves A
        /// false, so a second click toggles it off.
        /// </summary>
        private void ExecuteSelectVideoCommand(VideoVM videoVM, VideosViewModel viewModel)
        {
            if (viewModel == null || viewModel.Videos == null)
                return;

            viewModel.Videos.Do(v =>
            {
                if (v.IsSelected && v == videoVM)
                {
                    v.IsSelected = false;
                }
                else if (v.IsSelected)
                {
                    v.IsSelected = false;
                }
                else if (v == videoVM && !v.IsSelected)
                {
                    videoVM.IsSelected = true;
                }
            });
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Chooses the pair of visibility strings from ifConnection alone; it does not re-check the
        /// network.
        /// </summary>
        public void InitializeComponents()
        {
            if (ifConnection == true)
            {
                videosVM.WebBrowserVisibility = "True";
                videosVM.ErrorPanelVisibility = "Collapsed";
            }
            else
            {
                videosVM.WebBrowserVisibility = "Collapsed";
                videosVM.ErrorPanelVisibility= "True";
            }
        }

        /// <summary>
        /// Runs the DNS lookup synchronously on the caller's thread; on failure nothing happens
        /// here beyond what CheckConnection already set.
        /// </summary>
        public void RetryButtonExecute()
        {
           ifConnection = CheckConnection();
            if (ifConnection == true)
            {
                InitializeComponents();
            }
        }

        /// <summary>
        /// Replaces Videos with a new list and hides the browser area until a video is shown. Each
        /// command lambda captures its own vvm variable, so every video's commands act on that
        /// video.
        /// </summary>
        public void InitializeViewModels()
        {
            videosVM.EnableWebBrowser = "Collapsed";
            videosVM.Videos = new List<VideoVM>();
            VideoVM vvm = new VideoVM();
            vvm.Title = "Video Number 1";
            vvm.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR1, vvm, videosVM));
             vvm.Description = "adsasdasdasdasd \n \n \n sd";
            vvm.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm, videosVM));
            videosVM.Videos.Add(vvm);
            VideoVM vvm2 = new VideoVM();
            vvm2.Title = "Video Number 2";
            vvm2.Description = "TESTddddddddddddddddddddd \n \n \n ING on";
            vvm2.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR2, vvm2, videosVM));
            vvm2.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm2, videosVM));
            videosVM.Videos.Add(vvm2);
            VideoVM vvm3 = new VideoVM();
            vvm3.Title = "Video Number 3";
            vvm3.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR3, vvm3, videosVM));
            vvm3.Description = "TESTI \n \n \n j cription \n ol";
            vvm3.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm3, videosVM));
            videosVM.Videos.Add(vvm3);
            VideoVM vvm4 = new VideoVM();
            vvm4.Title = "Video Number 4";
            vvm4.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR4, vvm4, videosVM));
            vvm4.Description = "KaBOOOM! \n \n \n prp";
            vvm4.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm4, videosVM));
            videosVM.Videos.Add(vvm4);
            VideoVM vvm5 = new VideoVM();
            vvm5.Title = "Video Number 5";
            vvm5.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR5, vvm5, videosVM));
            vvm5.Description = "KaBO \n \n \n OOM! bd";
            vvm5.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm5, videosVM));
            videosVM.Videos.Add(vvm5);
            VideoVM vvm6 = new VideoVM();
            vvm6.Title = "Video Number 6";
            vvm6.ShowVideoCommand = new DelegateCommand(() => ShowVideoExecute2(VIDEO_NR6, vvm6, videosVM));
            vvm6.Description = "KaBOOOM! \n \n \n sws";
            vvm6.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm6, videosVM));
            videosVM.Videos.Add(vvm6);
            VideoVM vvm7 = new VideoVM();
            vvm7.Title = "Video Number 7";
            // Videos 7 and 8 take their address as the command parameter instead of a captured
            // constant; their URL property holds their own constant.
            vvm7.ShowVideoCommand = new DelegateCommand<string>((u) => ShowVideoExecute2(u, vvm7, videosVM));
            vvm7.Description = "KaBO \n \n \n OOM!";
            vvm7.URL = VIDEO_NR7;
            vvm7.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm7, videosVM));
            videosVM.Videos.Add(vvm7);
            VideoVM vvm8 = new VideoVM();
            vvm8.Title = "Video Number 8";
            vvm8.ShowVideoCommand = new DelegateCommand<string>((u) => ShowVideoExecute2(u, vvm8, videosVM));
            vvm8.Description = "KaBOOOM! ddsds \n \n \n";
            vvm8.URL = VIDEO_NR8;
            vvm8.SelectVideoCommand = new DelegateCommand(() => ExecuteSelectVideoCommand(vvm8, videosVM));
            videosVM.Videos.Add(vvm8);

        }

        #endregion

        /// <summary>
        /// Treats a successful DNS resolution of the video host as online, and any exception as
        /// offline. In both cases it also sets the browser and error panel visibility strings as a
        /// side effect.
        /// </summary>
        private bool CheckConnection()
        {
            try
            {

                System.Net.IPHostEntry e2 = System.Net.Dns.GetHostEntry("www.youtube.com");
                videosVM.ErrorPanelVisibility = "Collapsed";
                videosVM.WebBrowserVisibility = "Visible";

                return true;
            }
            catch
            {
                videosVM.ErrorPanelVisibility = "Visible";
                videosVM.WebBrowserVisibility = "Collapsed";
                  return false;
            }

        }
        private bool CanShowVideoExecute()
        {
            return true;
        }
        private void ShowVideoExecute(String VIDEO_NR)
        {
            videosVM.SourceUrl = VIDEO_NR;
        }


        /// <summary>
        /// Does nothing when the DNS check fails or when the requested address equals the current
        /// SourceUrl, so showing the current video again is ignored. Otherwise the lambda clears
        /// IsVideoLoaded on any loaded video and sets it on the clicked one, and then SourceUrl and
        /// EnableWebBrowser are updated.
        /// </summary>
        private void ShowVideoExecute2(String VIDEO_NR,VideoVM videoVM, VideosViewModel viewModel)
        {
            if (CheckConnection() == true)
            {
                if (videosVM.SourceUrl != VIDEO_NR)
                {
                    // The null check is on the viewModel argument, while the URL comparison and
                    // the updates use the videosVM field; InitializeViewModels passes videosVM as
                    // that argument.
                    if (viewModel == null || viewModel.Videos == null)
                        return;

                    viewModel.Videos.Do(v =>
                    {
                        if (v.IsVideoLoaded && v == videoVM)
                        {
                            v.IsVideoLoaded = false;
                        }
                        else if (v.IsVideoLoaded)
                        {
                            v.IsVideoLoaded = false;
                        }
                        else if (v == videoVM && !v.IsVideoLoaded)
                        {
                            videoVM.IsVideoLoaded = true;
                        }
                    });
                    videosVM.SourceUrl = VIDEO_NR;
                    videosVM.EnableWebBrowser = "Visible";
                }
            }
        }

    }

}
