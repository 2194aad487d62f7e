/*
 * Tracks which paths are being downloaded and passes progress and completion on to every listener
 * registered for a path. Call StartedLoadingFile first; after that, listeners can be added and
 * progress reported. End with OnFileFinishedLoading, which notifies all listeners and forgets the
 * path so that it can be started again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Trigger.Service
{
    public class DownloadManagerService : Service<DownloadManagerService>
    {
        /// <summary>
        /// A key is present only while its download is in progress. InitService creates the
        /// dictionary, so it must run before any other method.
        /// </summary>
        private Dictionary<string, List<ListenerActions>> _filesLoading;

        #region Service
        protected override void InitService()
        {
            _filesLoading = new Dictionary<string, List<ListenerActions>>();
        }
        #endregion

        public bool IsFileLoading(string path)
        {
            return _filesLoading.ContainsKey( path );
        }

        /// <summary>
        /// Uses the indexer, so a path that has not been started throws KeyNotFoundException; check
        /// IsFileLoading first.
        /// </summary>
        public void AddFileLoadListeners(string path, System.Action<WWW, ErrorType, string> onComplete, System.Action<float> onProgress)
        {
            List<ListenerActions> currentFileLoadingListener = _filesLoading[path];

            ListenerActions action = new ListenerActions();
            action.OnProgress = onProgress;
            action.OnComplete = onComplete;

            currentFileLoadingListener.Add( action );
        }

        /// <summary>
        /// A second start for the same path throws until OnFileFinishedLoading removes it.
        /// </summary>
        public void StartedLoadingFile(string path)
        {
            if ( _filesLoading.ContainsKey( path ) )
            {
                throw new Exception( "Loading for this file was already started!" );
            }

            _filesLoading.Add(path, new List<ListenerActions>());
        }

        public void OnFileLoadingProgress(string path, float progress)
        {
            if ( !_filesLoading.ContainsKey( path ) )
            {
                throw new Exception( "This File wasn't loading or was already loaded!" );
            }

            foreach ( ListenerActions action in _filesLoading[path] )
            {
                action.OnProgress( progress );
            }
        }

        public void OnFileFinishedLoading(string path, WWW file, ErrorType error, string errorMsg)
        {
            if ( !_filesLoading.ContainsKey( path ) )
            {
                throw new Exception( "This File wasn't loading or was already loaded!" );
            }

            // Listeners run in registration order. Adding a listener for this path from inside a
            // callback changes the list during the loop.
            foreach ( ListenerActions action in _filesLoading[path] )
            {
                action.OnComplete(file, error, errorMsg);
            }

            _filesLoading[path].Clear();
            _filesLoading.Remove( path );
        }

        /// <summary>
        /// The no-op defaults are replaced by the delegates AddFileLoadListeners passes in.
        /// </summary>
        private class ListenerActions
        {
            public Action<float> OnProgress = delegate( float f ) { };

            public Action<WWW, ErrorType, string> OnComplete = delegate( WWW w, ErrorType e, string s ) { };
        }
    }
}
