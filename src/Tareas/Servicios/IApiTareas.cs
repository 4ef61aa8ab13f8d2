/*
 * Wraps the HTTP task endpoints of a REST service through Refit, giving each operation an
 * observable variant, an awaitable variant and a blocking method built on the observable one. A
 * blocking method subscribes a private observer to the observable call and spins until the
 * observer reports completion or error. It then does one of three things: rethrows the error,
 * returns the deserialized content on a success status, or raises ExcepcionApi with the request,
 * HTTP method, error body, status code, reason, headers and settings. The subscription is disposed
 * only after the outcome has been read.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using Dalrazo.Redes.Excepciones;
using Dalrazo.Tareas.Modelos;

namespace Dalrazo.Tareas.Servicios
{
    public interface IApiTareas
    {
        /// <summary>
        /// Observable variants return ApiResponse so that Refit hands back a non-success status as
        /// a response with Error set instead of throwing, which lets the blocking wrapper build its
        /// own ExcepcionApi.
        /// </summary>
        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas")]
        internal IObservable<ApiResponse<Tarea<object, object>[]>>
        DameTareasObsevable();

        /// <summary>
        /// The Task variant returns the bare array, so error handling is left to Refit and the
        /// caller.
        /// </summary>
        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas")]
        Task<Tarea<object, object>[]> DameTareasAsync();

        public Tarea<object, object>[] DameTareas()
        {
            var observable = DameTareasObsevable();
            var observer = new Observer<ApiResponse<Tarea<object, object>[]>>();
            using (observable.Subscribe(observer))
            {
                // Empty loop: Done is backed by a volatile field written by the observer
                // callbacks, which may run on another thread, so each pass rereads it; the loop
                // ends on OnCompleted or OnError.
                while (!observer.Done)
                {
                }

                // A failure delivered through OnError is rethrown as is, before Result is
                // inspected.
                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return observer.Result!.Content!;
                // For a non-success status the error body is taken from the ApiException that
                // Refit stores in Error; if Error holds another type, the body passed is null.
                throw new ExcepcionApi(observer.Result!.RequestMessage, HttpMethod.Get,
                    (observer.Result!.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        /// <summary>
        /// Sends TareaBase as the JSON body and expects the created Tarea back with the same type
        /// arguments, so D and R drive deserialization of the returned data and result.
        /// </summary>
        [Headers("Connection: keep-alive", "Content-Type: application/json", "Accept: application/json")]
        [Post("/tareas")]
        internal IObservable<ApiResponse<Tarea<D, R>>>
        CreaTareaObsevable<D, R>([Body] TareaBase<D, R> p_cuerpo);

        [Headers("Connection: keep-alive", "Content-Type: application/json", "accept: application/json")]
        [Post("/tareas")]
        Task<Tarea<D, R>>
        CreaTareaAsync<D, R>([Body] TareaBase<D, R> p_cuerpo);

        public Tarea<D, R> CreaTarea<D, R>(TareaBase<D, R> p_cuerpo)
        {
            var observable = CreaTareaObsevable<D, R>(p_cuerpo);
            var observer = new Observer<ApiResponse<Tarea<D, R>>>();
            using (observable.Subscribe(observer))
            {
                while (!observer.Done)
                {
                }

                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return observer.Result!.Content!;
                throw new ExcepcionApi(observer.Result!.RequestMessage, HttpMethod.Post,
                    (observer.Result!.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        /// <summary>
        /// Update and delete responses are read as string; the blocking wrappers only check the
        /// status code and ignore the body.
        /// </summary>
        [Headers("Connection: keep-alive", "Content-Type: application/json", "accept: application/json")]
        [Put("/tareas/{tarea_cod}")]
        internal IObservable<ApiResponse<string>>
        ModificaTareaObsevable<D, R>([AliasAs("tarea_cod")] long p_tarea_cod, [Body] TareaBase<D, R> p_cuerpo);

        [Headers("Connection: keep-alive", "Content-Type: application/json", "accept: application/json")]
        [Put("/tareas/{tarea_cod}")]
        Task ModificaTareaAsync<D, R>([AliasAs("tarea_cod")] long p_tarea_cod, [Body] TareaBase<D, R> p_cuerpo);

        public void ModificaTarea<D, R>(long p_tarea_cod, TareaBase<D, R> p_cuerpo)
        {
            var observable = ModificaTareaObsevable(p_tarea_cod, p_cuerpo);
            var observer = new Observer<ApiResponse<string>>();
            using (observable.Subscribe(observer))
            {
                while (!observer.Done)
                {
                }

                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return;
                throw new ExcepcionApi(observer.Result!.RequestMessage, HttpMethod.Put,
                    (observer.Result!.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas/{tarea_cod}")]
        internal IObservable<ApiResponse<Tarea<object, object>>>
        DameTareaObsevable([AliasAs("tarea_cod")] long p_tarea_cod);

        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas/{tarea_cod}")]
        Task<Tarea<object, object>> DameTareaAsync([AliasAs("tarea_cod")] long p_tarea_cod);

        /// <summary>
        /// Typed overload of the same GET: callers that know D and R get them deserialized, while
        /// the non-generic overload leaves data and result as object.
        /// </summary>
        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas/{tarea_cod}")]
        internal IObservable<ApiResponse<Tarea<D, R>>>
        DameTareaObsevable<D, R>([AliasAs("tarea_cod")] long p_tarea_cod);

        [Headers("Connection: keep-alive", "accept: application/json")]
        [Get("/tareas/{tarea_cod}")]
        Task<Tarea<D, R>> DameTareaAsync<D, R>([AliasAs("tarea_cod")] long p_tarea_cod);

        public Tarea<object, object> DameTarea(long p_tarea_cod)
        {
            var observable = DameTareaObsevable(p_tarea_cod);
            var observer = new Observer<ApiResponse<Tarea<object, object>>>();
            using (observable.Subscribe(observer))
            {
                while (!observer.Done)
                {
                }

                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return observer.Result!.Content!;
                throw new ExcepcionApi(observer.Result!.RequestMessage, HttpMethod.Get,
                    (observer.Result!.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        public Tarea<D, R> DameTarea<D, R>(long p_tarea_cod)
        {
            var observable = DameTareaObsevable<D, R>(p_tarea_cod);
            var observer = new Observer<ApiResponse<Tarea<D, R>>>();
            using (observable.Subscribe(observer))
            {
                while (!observer.Done)
                {
                }

                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return observer.Result!.Content!;
                throw new ExcepcionApi(observer.Result?.RequestMessage, HttpMethod.Get,
                    (observer.Result?.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        /// <summary>
        /// Delete route; the blocking EliminaTarea returns nothing on a success status and
        /// otherwise throws like the other wrappers.
        /// </summary>
        [Headers("Connection: keep-alive", "accept: application/json")]
        [Delete("/tareas/{tarea_cod}")]
        internal IObservable<ApiResponse<string>>
        EliminaTareaObservable([AliasAs("tarea_cod")] long p_tarea_cod);

        [Headers("Connection: keep-alive", "accept: application/json")]
        [Delete("/tareas/{tarea_cod}")]
        Task EliminaTareaAsync([AliasAs("tarea_cod")] long p_tarea_cod);

        public void EliminaTarea(long p_tarea_cod)
        {
            var observable = EliminaTareaObservable(p_tarea_cod);
            var observer = new Observer<ApiResponse<string>>();
            using (observable.Subscribe(observer))
            {
                while (!observer.Done)
                {
                }

                if (observer.Error != null) throw observer.Error;
                if (observer.Result!.IsSuccessStatusCode) return;
                throw new ExcepcionApi(observer.Result!.RequestMessage, HttpMethod.Delete,
                    (observer.Result!.Error as ApiException)?.Content, observer.Result!.StatusCode,
                    observer.Result!.ReasonPhrase, observer.Result!.Headers, observer.Result!.Settings);
            }
        }

        /// <summary>
        /// Collects the outcome of one observable call for a blocking wrapper; each wrapper creates
        /// a new instance per call, so no state is shared between calls.
        /// </summary>
        private class Observer<T> : IObserver<T>
        {
            private volatile bool done;
            public bool Done { get => done; private set => done = value; }
            public T? Result { get; private set; }
            public Exception? Error { get; private set; }

            public void OnCompleted()
            {
                Done = true;
            }

            /// <summary>
            /// Error is written before the volatile Done, so a reader that sees Done as true also
            /// sees the error.
            /// </summary>
            public void OnError(Exception error)
            {
                Error = error;
                Done = true;
            }

            /// <summary>
            /// Only stores the value; Done stays false until OnCompleted, so the waiting loop does
            /// not read Result before the sequence ends, and if several values arrived the last one
            /// would be kept.
            /// </summary>
            public void OnNext(T value)
            {
                Result = value;
            }
        }
    }
}
