/*
 * Shows one external document, which arrives as navigation data and is reloaded from the
 * repository each time the page appears; assigning it drives the whole view state. The Document
 * setter raises its change, then SetLocalFile sets DocumentUrl to a cached download or to the
 * remote address, then SetDocumentType sets the IsPdf and IsImage flags from the remote URL's
 * suffix. Both places that assign Document do it inside Task.Run, because the download and the
 * repository save after it block the calling thread.
 */
using BelleVex.SA.Common.Entities;
using BelleVex.SA.Exceptions;
using BelleVex.SA.Services.Info;
using BelleVex.SA.Services.Store;
using BelleVex.SA.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelleVex.SA.ViewModels
{
    public class ExternalDocumentDetailsViewModel : ViewModelBase
    {
        private ExternalDocumentRepository _externalDocumentRepository;

        private ExternalDocument _document;
        public ExternalDocument Document
        {
            get => _document;
            private set
            {
                _document = value;
                OnPropertyChanged("Document");

                // The order matters to listeners: Document is announced before the file is
                // resolved, so DocumentUrl and the type flags change afterwards, possibly only
                // after a download. When value is null, both helpers clear the flags but leave
                // DocumentUrl as it was.
                SetLocalFile();
                SetDocumentType();
            }
        }

        private bool _isPdf;
        public bool IsPdf
        {
            get => _isPdf;
            private set
            {
                _isPdf = value;
                OnPropertyChanged("IsPdf");
            }
        }

        private bool _isImage;
        public bool IsImage
        {
            get => _isImage;
            private set
            {
                _isImage = value;
                OnPropertyChanged("IsImage");
            }
        }

        public ICommand AppBarLeftButtonCommand { get; private set; }

        public ICommand AppearingCommand { get; private set; }

        public ExternalDocumentDetailsViewModel(ExternalDocumentRepository externalDocumentRepository)
        {
            _externalDocumentRepository = externalDocumentRepository;

            AppBarLeftButtonCommand = new Command(async () => await NavigateBackAsync());
            AppearingCommand = new Command(async () => await OnAppearingAsync());
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data is ignored, which leaves Document null and the view empty.
            if (navigationData is ExternalDocument document)
            {
                // The setter runs on a pool thread because SetLocalFile may download the file
                // synchronously. Awaiting it keeps InitializeAsync pending until the download and
                // save finish.
                await Task.Run(() =>
                {
                    Document = document;
                });
            }
        }

        private async Task OnAppearingAsync()
        {
            // Nothing is reloaded until a document with a key has been set. If the repository
            // returns null, the setter clears both type flags but keeps the last DocumentUrl.
            if (Document != null && !string.IsNullOrEmpty(Document.UUID))
            {
                // Reloads the stored record on each appearance; the setter then runs again, off the
                // calling thread as it downloads synchronously, but reuses the cached file when
                // LatestLocalFile is set and the file exists.
                var document = await _externalDocumentRepository.GetItemAsync(Document.UUID);
                await Task.Run(() =>
                {
                    Document = document;
                });
            }
        }

        private async Task NavigateBackAsync()
        {
            await NavigationService.NavigateBackAsync();
        }

        private void SetDocumentType()
        {
            // Both flags are cleared first, so a document without a usable suffix shows neither
            // viewer.
            IsPdf = false;
            IsImage = false;

            if (Document != null &&
                !string.IsNullOrEmpty(Document.DocumentUrl) &&
                Document.DocumentUrl.Contains("."))
            {
                string suffix = Document.DocumentUrl.Split('.').Last().ToLowerInvariant();
                IsPdf = _pdfSuffixes.Contains(suffix);
                // Any suffix that is not pdf marks the document as an image; for example,
                // "notes.docx" gives IsImage true.
                IsImage = !IsPdf;
            }
        }

        private static readonly List<string> _imageSuffixes = new List<string>() { "jpg", "jpeg", "png", "bmp", "gif" };
        private static readonly List<string> _pdfSuffixes = new List<string>() { "pdf" };

        private string _documentUrl;
        public string DocumentUrl
        {
            get => _documentUrl;
            private set
            {
                _documentUrl = value;
                OnPropertyChanged("DocumentUrl");
            }
        }

        private void SetLocalFile()
        {
            try
            {
                // For a URL without a slash nothing is resolved, and DocumentUrl keeps its
                // previous value.
                if (Document != null &&
                    !string.IsNullOrEmpty(Document.DocumentUrl) &&
                    Document.DocumentUrl.Contains("/"))
                {
                    // The cache file name is the document's key and the last path segment of the
                    // URL, so two documents whose URLs end the same way keep their own files.
                    string localFile = Path.Combine(DependencyService.Get<IInfoService>().GetDownloadPath(), Document.UUID + "_" + Document.DocumentUrl.Split('/').Last());

                    // A download happens when the stored record marks the cache as stale or the
                    // file is missing. Otherwise the existing file is reused without any network
                    // access.
                    if (!Document.LatestLocalFile || !File.Exists(localFile))
                    {
                        IsBusy = true;

                        try
                        {
                            // The old copy is deleted before downloading, so if the download then
                            // fails, the fallback below uses the remote URL.
                            if (File.Exists(localFile))
                            {
                                File.Delete(localFile);
                            }

                            using (var client = new WebClient())
                            {
                                // The download runs synchronously on the current thread, which is
                                // why callers wrap the setter in Task.Run.
                                client.DownloadFile(Document.DocumentUrl, localFile);
                            }

                            Document.LatestLocalFile = true;
                            // The flag is persisted so that later appearances reuse the file, and
                            // Wait blocks until the save completes. Failures are swallowed; a
                            // failed download leaves LatestLocalFile as it was.
                            _externalDocumentRepository.SaveItemAsync(Document, false).Wait();
                        }
                        catch (Exception)
                        { }
                    }

                    // The view gets the local path when the file exists and falls back to the
                    // remote URL otherwise.
                    if (File.Exists(localFile))
                    {
                        DocumentUrl = localFile;
                    }
                    else
                    {
                        DocumentUrl = Document.DocumentUrl;
                    }
                }
            }
            finally
            {
                // This runs on every call, including when no download was needed, so IsBusy always
                // ends false.
                IsBusy = false;
            }
        }
    }
}
