/*
 * Wraps a set of game server endpoints, each as one async method that posts a small JSON body with
 * the user's email to ApiHelper.apiHost plus a /game/ route and returns the raw response text.
 * Every method follows the same sequence: build a client with a bearer token read from
 * usuario.accessToken, serialize an anonymous object, post it, and on a 401 call TryRefreshToken
 * and then call itself again with the same arguments. Callers always get a string back. It is the
 * server body for any status other than 401, or a fixed retorno marker for an unauthorized or
 * failed call. The usuario object is the shared state, and each attempt reads its token and email
 * afresh.
 */
#pragma warning disable 1998

using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using PriteMex.Helpers;
using PriteMex.Models;
using Microsoft.AppCenter.Crashes;
using System.Net.Http.Headers;
using System.Net;
using System.Timers;

namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Asks the server to delete the character id_personagem for this user and returns the
        /// response text. Callers must read that text themselves, because a failed request and an
        /// expired session also come back as strings rather than as exceptions.
        /// </summary>
        public async Task<string> DeletarPersonagem(Usuario usuario, LoginHelper loginHelper, int id_personagem)
        {
            // Everything that can fail sits inside this try, including a null usuario, a bad host,
            // or a network or TLS failure. The method therefore never throws, and the catch below
            // turns any of these into the error marker.
            try
            {
                // A new client is built for each call and disposed by the using block. Passing the
                // handler to the HttpClient constructor makes disposing the client also dispose
                // the handler, so no connection is shared between calls or between a call and its
                // retry.
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    // The token is read from usuario at this moment. A retry after a refresh
                    // therefore sends whatever TryRefreshToken left in usuario.accessToken, and if
                    // that value did not change, the retry sends the same token again.
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Anonymous property names become the JSON keys exactly as written. For
                    // id_personagem 7 the body is {"user_email":...,"id_personagem":7}, so
                    // renaming a property here renames the key the server receives.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        id_personagem = id_personagem
                    });

                    // This route ends in a slash and carries no id; the character id travels only
                    // in the body. The string is sent exactly as concatenated, with no URI
                    // normalization beyond what HttpRequestMessage itself applies.
                    var url = ApiHelper.apiHost + "/game/deletarPersonagem/";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        // StringContent built from a string alone sends the body as UTF-8 with a
                        // text/plain content type, not application/json. The server has to read
                        // the raw body as JSON, and changing the media type here changes the
                        // header every endpoint in this set receives.
                        req.Content = new StringContent(data);

                        // With the default completion option, SendAsync returns after the response
                        // body is buffered. Any HTTP status, including 4xx and 5xx, arrives as a
                        // response object, so only transport-level failures reach the catch.
                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return DeletarPersonagem(usuario, loginHelper, id_personagem).Result;
                            }
                            else
                            {
                                // The caller gets this marker when the refresh reports failure, in
                                // place of the server's 401 body. When the refresh succeeds, the
                                // nested call repeats the whole request, and a further 401
                                // triggers another refresh. Attempts continue until the server
                                // stops answering 401 or TryRefreshToken returns false.
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // Every status other than 401 ends here, and the body is returned without
                        // a status check, so a 404 or 500 page reaches the caller just like a
                        // success payload. On the retry path the nested call has its own catch, so
                        // the .Result above it always yields a string.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                // The exception is dropped and only the fixed error marker is returned. Unlike
                // VerificaRecompensaAdMob, this method reports nothing to Crashes.
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Fetches the user's character list using the same request and 401 sequence as
        /// DeletarPersonagem. The only input the server gets is the email in the body.
        /// </summary>
        public async Task<string> GetPersonagens(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // With only user_email, the body is {"user_email":...}. Under Newtonsoft's
                    // default settings a null email is written as null rather than left out.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // This route has no trailing slash, unlike deletarPersonagem/, so the routes
                    // in this set are not built to one pattern and each string is used as written.
                    var url = ApiHelper.apiHost + "/game/getPersonagens";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        // The call posts even though it only reads data, because the identity goes
                        // in the body rather than the query string. Under HttpClient's default
                        // 100-second timeout, a stalled server ends in a TaskCanceledException,
                        // which the catch turns into the error marker.
                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetPersonagens(usuario, loginHelper).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // On success this is the server's list as raw text; no deserialization
                        // happens at this layer.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Registers an ad request with the server. The ad id goes in the body and recompensa
        /// becomes the last path segment, and the method returns the server text or a retorno
        /// marker.
        /// </summary>
        public async Task<string> CriaRequestAdMob(Usuario usuario, LoginHelper loginHelper, string admob_ad_id, string recompensa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Only the ad id goes in the body; recompensa stays out of it and travels in
                    // the URL instead.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        admob_ad_id = admob_ad_id
                    });

                    // recompensa is appended without escaping. A value such as "abc" gives
                    // .../game/criaRequestAdMob/abc, while a value containing '/', '?' or '#'
                    // changes the path or query the server sees. A null recompensa concatenates as
                    // an empty string, leaving the URL ending in the slash.
                    var url = ApiHelper.apiHost + "/game/criaRequestAdMob/" + recompensa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return CriaRequestAdMob(usuario, loginHelper, admob_ad_id, recompensa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // Each retry resends the same admob_ad_id and recompensa, so the server
                        // can receive the same pair more than once in a single call.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Asks the server to confirm the reward for an ad id, using the same body and path layout
        /// as CriaRequestAdMob. It is the only method in this set that reports its exceptions to
        /// App Center before returning the error marker.
        /// </summary>
        public async Task<string> VerificaRecompensaAdMob(Usuario usuario, LoginHelper loginHelper, string admob_ad_id, string recompensa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        admob_ad_id = admob_ad_id
                    });

                    // This is the same path construction as CriaRequestAdMob, so the unescaped
                    // recompensa segment behaves the same way here.
                    var url = ApiHelper.apiHost + "/game/verificaRecompensaAdMob/" + recompensa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return VerificaRecompensaAdMob(usuario, loginHelper, admob_ad_id, recompensa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // A verification answer passes through untouched whatever its status. The
                        // crash reporting below covers only thrown exceptions, not error statuses
                        // from the server.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception ee)
            {
                // These properties attach the failing inputs to the report, so an error can be
                // matched to a specific ad id and reward. Dictionary.Add accepts null values, so a
                // null admob_ad_id or recompensa does not throw here. The keys are constants, so
                // Add cannot hit a duplicate key.
                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Tag", "GameAPI::VerificaRecompensaAdMob");
                properties.Add("admob_ad_id", admob_ad_id);
                properties.Add("recompensa", recompensa);

                // TrackError records the exception together with these properties as a handled
                // error. The method still returns the same marker as the other methods, so callers
                // cannot tell from the result that a report was sent.
                Crashes.TrackError(ee, properties);

                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Cancels a loan proposal. The company id goes in the path and the proposal id in the
        /// body, so the two ids reach the server by different channels.
        /// </summary>
        public async Task<string> CancelarPropostaEmprestimo(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_proposta)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        id_proposta = id_proposta
                    });

                    // For id_empresa 42 and id_proposta 9, the URL ends in
                    // /cancelarPropostaEmprestimo/42 and the body carries "id_proposta":9.
                    // Swapping the two arguments would still build a valid request aimed at the
                    // wrong records.
                    var url = ApiHelper.apiHost + "/game/cancelarPropostaEmprestimo/" + id_empresa.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return CancelarPropostaEmprestimo(usuario, loginHelper, id_empresa, id_proposta).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // Any non-401 rejection of the cancellation, such as a 4xx for an unknown
                        // proposal, comes back here as plain text for the caller to interpret.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Lists loan offers for one company. The body holds only the email, so the company is
        /// identified by the path alone.
        /// </summary>
        public async Task<string> SearchOfertasEmprestimo(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // For id_empresa 3 the request goes to apiHost +
                    // "/game/searchOfertasEmprestimo/3".
                    var url = ApiHelper.apiHost + "/game/searchOfertasEmprestimo/" + id_empresa.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return SearchOfertasEmprestimo(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Creates a loan proposal for id_empresa with the chosen financial product, credit amount,
        /// number of rounds and receivables-guarantee flag, all carried in the body. A 401 retry
        /// resends these values unchanged.
        /// </summary>
        public async Task<string> CriarPropostaEmprestimo(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_produto_financeiro, float vr_credito, int qtde_rodadas, bool garantia_recebiveis)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // vr_credito is a float holding about seven significant digits, so an amount
                    // like 1234567.89 is already rounded before serialization. garantia_recebiveis
                    // is written as JSON true or false and qtde_rodadas as a plain integer.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        id_produto_financeiro = id_produto_financeiro,
                        vr_credito = vr_credito,
                        qtde_rodadas = qtde_rodadas,
                        garantia_recebiveis = garantia_recebiveis
                    });

                    // As in the other loan routes, the company id is the only path segment.
                    var url = ApiHelper.apiHost + "/game/criarPropostaEmprestimo/" + id_empresa.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return CriarPropostaEmprestimo(usuario, loginHelper, id_empresa, id_produto_financeiro, vr_credito, qtde_rodadas, garantia_recebiveis).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // The returned text is whatever the server answers for the new proposal;
                        // this method does not check whether creation succeeded.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Removes a batch of the character's emails in one request, with the whole list in the
        /// body, and returns the server text.
        /// </summary>
        public async Task<string> RemoverPersonagemEmails(Usuario usuario, LoginHelper loginHelper, List<Email> emails)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The list becomes a JSON array of Email objects, rendered from whatever
                    // members Newtonsoft serializes on that type. Under default settings an empty
                    // list sends [] and a null list sends null, and the server decides what either
                    // means.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        emails = emails
                    });

                    // Like deletarPersonagem/, this route ends in a slash and carries no id
                    // segment.
                    var url = ApiHelper.apiHost + "/game/removerPersonagemEmails/";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return RemoverPersonagemEmails(usuario, loginHelper, emails).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Buys an expansion licence for the user. The request carries only the email, so the
        /// server has nothing else from the client to act on.
        /// </summary>
        public async Task<string> ComprarLicencaExpansao(Usuario usuario, LoginHelper loginHelper) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // The trailing slash here matches deletarPersonagem/ and
                    // removerPersonagemEmails/, but not every route in this set.
                    var url = ApiHelper.apiHost + "/game/comprarLicencaExpansao/";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return ComprarLicencaExpansao(usuario, loginHelper).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // A repeated post after a refreshed token sends the purchase request
                        // again, so one call can reach the server more than once.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Fetches character rankings of the kind named by tipo, which is appended raw as the last
        /// path segment in the same way as recompensa in CriaRequestAdMob.
        /// </summary>
        public async Task<string> GetRankingsPersonagens(Usuario usuario, LoginHelper loginHelper, string tipo) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // For tipo "abc" the URL ends in /getRankingsPersonagens/abc; a null tipo
                    // leaves it ending in the slash.
                    var url = ApiHelper.apiHost + "/game/getRankingsPersonagens/" + tipo;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetRankingsPersonagens(usuario, loginHelper, tipo).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Fetches ranking details for one character. The id goes in the path, while the body holds
        /// only the caller's email.
        /// </summary>
        public async Task<string> GetRankingPersonagemInfo(Usuario usuario, LoginHelper loginHelper, int id_personagem) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // Here the character id is in the URL, whereas DeletarPersonagem sends
                    // id_personagem in the body, so the routes do not share one layout for the
                    // same id.
                    var url = ApiHelper.apiHost + "/game/getRankingPersonagemInfo/" + id_personagem.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetRankingPersonagemInfo(usuario, loginHelper, id_personagem).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// This is the company counterpart of GetRankingPersonagemInfo: id_empresa in the path, the
        /// email in the body, and the same retry and marker handling.
        /// </summary>
        public async Task<string> GetRankingEmpresaInfo(Usuario usuario, LoginHelper loginHelper, int id_empresa) { 
        try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // For id_empresa 5 the request goes to apiHost +
                    // "/game/getRankingEmpresaInfo/5".
                    var url = ApiHelper.apiHost + "/game/getRankingEmpresaInfo/" + id_empresa.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetRankingEmpresaInfo(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the VIP subscription of one character, identified by the id in the path, and
        /// returns the server's text unparsed.
        /// </summary>
        public async Task<string> GetPersonagemAssinaturaVip(Usuario usuario, LoginHelper loginHelper, int id_personagem) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // This follows the same id-in-path shape as GetRankingPersonagemInfo.
                    var url = ApiHelper.apiHost + "/game/getPersonagemAssinaturaVip/" + id_personagem.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetPersonagemAssinaturaVip(usuario, loginHelper, id_personagem).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Sends purchase_token for the server to check against the character VIP subscription. The
        /// token travels in the JSON body rather than the URL, so its characters need no escaping.
        /// </summary>
        public async Task<string> VerificaPersonagemAssinaturaVip(Usuario usuario, LoginHelper loginHelper, string purchase_token) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Newtonsoft escapes quotes and control characters inside purchase_token, so
                    // any string content keeps the body valid JSON.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        purchase_token = purchase_token
                    });

                    // There is no trailing slash and no path segment; everything the server needs
                    // is in the body.
                    var url = ApiHelper.apiHost + "/game/verificaPersonagemAssinaturaVip";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return VerificaPersonagemAssinaturaVip(usuario, loginHelper, purchase_token).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the scheduled-withdrawal setting of one company, identified by the path, and
        /// returns the server text.
        /// </summary>
        public async Task<string> GetEmpresaSaqueProgramado(Usuario usuario, LoginHelper loginHelper, int id_empresa) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // The URL is apiHost plus the route plus the id, for example
                    // /getEmpresaSaqueProgramado/12 for id_empresa 12.
                    var url = ApiHelper.apiHost + "/game/getEmpresaSaqueProgramado/" + id_empresa.ToString() ;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetEmpresaSaqueProgramado(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Writes the scheduled-withdrawal amount for a company. It uses the same path shape as
        /// GetEmpresaSaqueProgramado, with the amount added to the body.
        /// </summary>
        public async Task<string> SetEmpresaSaqueProgramado(Usuario usuario, LoginHelper loginHelper, int id_empresa, float vr_saque_programado) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // vr_saque_programado goes out as a JSON number, and a zero amount is sent
                    // rather than omitted. The float rounding noted for vr_credito applies here
                    // too.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        vr_saque_programado = vr_saque_programado
                    });

                    var url = ApiHelper.apiHost + "/game/setEmpresaSaqueProgramado/" + id_empresa.ToString();

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return SetEmpresaSaqueProgramado(usuario, loginHelper, id_empresa, vr_saque_programado).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        // On a retry the same amount is posted again, so the setting is written
                        // with the same value a second time.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Fetches store data for the given SKUs. The list is sent as a JSON array of strings in
        /// its original order, and duplicate entries are sent as duplicates.
        /// </summary>
        public async Task<string> GetDadosLoja(Usuario usuario, LoginHelper loginHelper, List<string> skuList) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The key is skuList, with the camel-case property name kept as written,
                    // unlike the snake_case keys of the other bodies.
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email,
                        skuList = skuList
                    });

                    var url = ApiHelper.apiHost + "/game/getDadosLoja";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetDadosLoja(usuario, loginHelper, skuList).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Requests the Pix VIP subscription data for the user, with only the email in the body.
        /// Its 401 and error handling are the same as in the rest of the set.
        /// </summary>
        public async Task<string> GetPixAssinaturaVip(Usuario usuario, LoginHelper loginHelper) {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler(false, new ModernHttpClient.TLSConfig(), null, null)))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = JsonConvert.SerializeObject(new
                    {
                        user_email = usuario.email
                    });

                    // There is no trailing slash and no id; the user is identified only by the
                    // email and the bearer token.
                    var url = ApiHelper.apiHost + "/game/getPixAssinaturaVip";

                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);

                        //token expirado
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            //se retentar com sucesso
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                //executa novamente com token novo
                                return GetPixAssinaturaVip(usuario, loginHelper).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }

            }
            catch (Exception ee)
            {
                // As in the other methods without crash reporting, the exception is discarded and
                // only the error marker is returned.
                return "{retorno:\"error\"}";
            }
        }

    }
}
