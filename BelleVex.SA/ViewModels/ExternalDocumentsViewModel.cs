/*
 * Lists external documents, either handed in as navigation data or read from the local repository,
 * and opens the details page for the one that is chosen. Appearing loads only from the repository,
 * while the refresh command and Refresh first run a sync through the sync service and then read
 * the repository. LoadData keeps loads from overlapping through _loadingData and shows IsBusy or
 * IsRefreshing while it runs. GetExternalDocumentsAsync posts every change to ExternalDocuments
 * onto the main thread.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Localization;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Store;
using BelleVex.SA.Services.Sync;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels
{
    public class ExternalDocumentsViewModel : ViewModelBase
    {
        private readonly ExternalDocumentRepository _externalDocumentRepository;
        private readonly ISyncService _syncService;
        private readonly ILoggingService _loggingService;

        public ICommand RefreshCommand { get; private set; }

        public ICommand AppearingCommand { get; private set; }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        public ICommand GoCommand { get; private set; }

        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ObservableCollection<ExternalDocument> ExternalDocuments { get; private set; }

        public ExternalDocumentsViewModel(ExternalDocumentRepository externalDocumentRepository,
            ISyncService syncService,
            ILoggingService loggingService)
        {
            _externalDocumentRepository = externalDocumentRepository;
            _syncService = syncService;
            _loggingService = loggingService;

            RefreshCommand = new Command(async () => await LoadData(true));
            AppearingCommand = new Command(async () => await LoadData(false));
            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            GoCommand = new Command<object>(async (c) => await GoAsync(c));

            ExternalDocuments = new ObservableCollection<ExternalDocument>();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data leaves the list as it is. The items are replaced on the
            // main thread, and the awaited Task.Run completes once that work is queued, not once
            // it has run.
            if (navigationData is List<ExternalDocument> externalDocuments)
            {
                await Task.Run(() =>
                {
                    Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        ExternalDocuments.Clear();
                        foreach (var document in externalDocuments)
                        {
                            ExternalDocuments.Add(document);
                        }
                    });
                });
            }
        }

        private async Task GoAsync(object parameter)
        {
            if (parameter is ExternalDocument document)
            {
                // The chosen document becomes navigation data, which the details view model's
                // InitializeAsync then takes as its Document.
                await NavigationService.NavigateToAsync<ExternalDocumentDetailsViewModel>(document);
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        public async Task Refresh()
        {
            await LoadData(true);
        }

        private bool _loadingData = false;
        private async Task LoadData(bool refresh)
        {
            // A load already running keeps its guard and indicators: this call does nothing.
            if (_loadingData)
            {
                return;
            }

            // The refresh argument picks the indicator: the pull-to-refresh spinner when true, the
            // busy indicator when false.
            if (refresh)
            {
                IsRefreshing = true;
            }
            else
            {
                IsBusy = true;
            }

            try
            {
                if (_loadingData == false)
                {
                    _loadingData = true;

                    await GetExternalDocumentsAsync(refresh);
                }
            }
            finally
            {
                // Both indicators and the guard are reset even when loading throws, so a failed
                // load does not block later ones.
                IsRefreshing = false;
                IsBusy = false;

                _loadingData = false;
            }
        }

        private async Task GetExternalDocumentsAsync(bool reload)
        {
            IList<ExternalDocument> externalDocuments = null;

            // The clear is queued first, so the list is empty during the sync and the reload adds
            // to an empty collection.
            Dispatcher.BeginInvokeOnMainThread(() =>
            {
                ExternalDocuments.Clear();
            });

            try
            {
                if (reload)
                {
                    var result = await _syncService.SyncExternalDocumentsAsync();
                    // A sync that reports failure shows its message in an alert, but the method
                    // still goes on to read whatever the repository holds.
                    if (!result.Success)
                    {
                        await DialogService.ShowAlertAsync(string.Format(AppResources.err_SyncError, result.Message),
                            AppResources.err_Title,
                            AppResources.glo_Ok);
                    }
                }
            }
            catch (ConnectionException e)
            {
                // A connection problem is logged only as info, and the view then shows the stored
                // documents.
                _loggingService.LogInfo(e.Message, true);

                externalDocuments = await _externalDocumentRepository.GetItemsAsync();
            }
            catch (Exception e)
            {
                _loggingService.LogError(e, true);
            }


            try
            {
                // The repository is read after every sync attempt, whether it succeeded or not. If
                // this read throws, externalDocuments keeps any list read in the
                // ConnectionException branch; otherwise it stays null.
                externalDocuments = await _externalDocumentRepository.GetItemsAsync();
            }
            catch (Exception e)
            {
                _loggingService.LogError(e, true);
            }

            // A null or empty result adds nothing, so the view stays cleared.
            if (externalDocuments?.Count > 0)
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    foreach (var document in externalDocuments)
                    {
                        ExternalDocuments.Add(document);
                    }
                });
            }
        }
    }
}
