/*
 * Posts company-management requests for the game to the server and hands back the raw response
 * text without parsing it. Every method runs the same sequence: a Bearer-authenticated HttpClient
 * over ModernHttpClient's native handler, a JSON body holding the user's email plus call-specific
 * fields, and a POST to ApiHelper.apiHost + "/game/<endpoint>/" followed, in all but one method,
 * by the company id. A 401 answer sends control to TryRefreshToken; if that returns true, the
 * method calls itself with the same arguments, and if it returns false it yields an unauthorized
 * marker string. Exceptions are swallowed and turned into an error marker string, so callers
 * always receive a string and must inspect it rather than catch exceptions. The only state the
 * methods share is the usuario object, whose accessToken and email each request reads.
 */
using PriteMex.Helpers;
using PriteMex.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PriteMex.Api
{
    partial class GameApi
    {
        /// <summary>
        /// Asks the server to hire against a given offer for company id_empresa and returns the
        /// server's reply text, or one of the two marker strings on 401-without-refresh or on any
        /// exception.
        /// </summary>
        public async Task<string> ContratarFuncionario(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_oferta)
        {
            // The try covers the whole exchange: client creation, serialization, sending, reading
            // the body and the recursive retry. A failure at any of these steps ends in the error
            // marker below.
            try
            {
                // A new client is created for each call and disposed when the block ends, and the
                // handler passed in is disposed with it. During a retry the outer client stays
                // open while the inner call builds its own.
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    // The token is read from usuario at the moment of the call, so a retry after
                    // TryRefreshToken picks up whatever accessToken holds then. A null usuario
                    // throws here and is reported as the error marker.
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The anonymous object's member names become the JSON keys, so id_oferta 5
                    // produces a body shaped like {"email":…,"id_oferta":5}. The company id goes
                    // in the path, not in the body.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, id_oferta });

                    // The company id is appended as a path segment. For example, id_empresa 7
                    // yields apiHost + "/game/contratarFuncionario/7".
                    var action = ApiHelper.apiHost + "/game/contratarFuncionario/" + id_empresa.ToString();

                    // The request message and its content are disposed only when this block exits,
                    // which happens after the response body has been read or the retry has
                    // returned.
                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        // SendAsync completes for any HTTP status. Only transport-level failures,
                        // such as no connection or a timeout, throw here and reach the catch.
                        HttpResponseMessage response = await WC.SendAsync(request);

                        // A 401 is the only status handled specially. Every other status, success
                        // or failure, falls through to returning the body.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // TryRefreshToken is called synchronously and its boolean alone
                            // decides between retrying and giving up.
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry is a full fresh call with identical arguments: new
                                // client, new header from usuario.accessToken, and a new body. The
                                // code blocks on .Result until it completes, and its string,
                                // including any marker it produces, becomes this call's result.
                                return ContratarFuncionario(usuario, loginHelper, id_empresa, id_oferta).Result;
                            }
                            else
                            {
                                // Callers recognize this case by the retorno value. The text
                                // differs from the error marker, which has no space after the
                                // colon, so exact string comparisons must use each literal as
                                // written.
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            // The body is returned unchanged whatever the status, so a 500 reply's
                            // text reaches the caller as if it were data. An exception while
                            // reading surfaces through .Result as an AggregateException and is
                            // caught below.
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is discarded, so the caller cannot tell a network failure from a
                // serialization or read failure.
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Same request-and-retry sequence as hiring, but it names the employee to remove through
        /// id_funcionario instead of an offer id.
        /// </summary>
        public async Task<string> DemitirFuncionario(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_funcionario)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For example, id_funcionario 12 gives a body shaped like
                    // {"email":…,"id_funcionario":12}, while the company id travels only in the
                    // path.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, id_funcionario });

                    // For id_empresa 3 the target is apiHost + "/game/demitirFuncionario/3".
                    var action = ApiHelper.apiHost + "/game/demitirFuncionario/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The employee id is passed through unchanged, so the retried
                                // request carries the same body as the one that got the 401.
                                return DemitirFuncionario(usuario, loginHelper, id_empresa, id_funcionario).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the buyer-function settings for one company. The body holds only the email, and
        /// the company is chosen by the path.
        /// </summary>
        public async Task<string> GetEmpresaFuncaoComprador(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Only the email is serialized, so the body is {"email":…}.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // After the company id the path always ends in a fixed "/1" segment. For
                    // example, id_empresa 12 gives apiHost +
                    // "/game/getEmpresaFuncaoComprador/12/1". The retry goes through the same
                    // line, so it targets the same path.
                    var action = ApiHelper.apiHost + "/game/getEmpresaFuncaoComprador/" + id_empresa.ToString() + "/1";

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaFuncaoComprador(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends updated buyer settings for one company: a strategy id, a minimum cash value and a
        /// list of item entries, all in one JSON body.
        /// </summary>
        public async Task<string> AtuEmpresaFuncaoComprador(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_estrategia, int vr_caixa_minimo, List<FuncaoCompradorItens> compradores_itens)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The list is serialized in place as a JSON array of FuncaoCompradorItens
                    // objects. A null list is written as "compradores_itens":null with
                    // Newtonsoft's default settings, and an empty list as [].
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, id_estrategia, vr_caixa_minimo, compradores_itens });

                    var action = ApiHelper.apiHost + "/game/atuEmpresaFuncaoComprador/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The same list instance is handed to the retry and serialized
                                // again there. Changes made to it by another thread between the
                                // two sends would appear in the second body.
                                return AtuEmpresaFuncaoComprador(usuario, loginHelper, id_empresa, id_estrategia, vr_caixa_minimo, compradores_itens).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the restocker strategy settings for one company, using the same email-only body
        /// and company-id path as the other read calls.
        /// </summary>
        public async Task<string> GetEmpresaFuncaoRepositorEstrategias(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // For id_empresa 4 the target is apiHost +
                    // "/game/getEmpresaFuncaoRepositorEstrategias/4".
                    var action = ApiHelper.apiHost + "/game/getEmpresaFuncaoRepositorEstrategias/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaFuncaoRepositorEstrategias(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the restocker margin settings for one company. Only the endpoint name
        /// distinguishes it from the strategies read above.
        /// </summary>
        public async Task<string> GetEmpresaFuncaoRepositorMargens(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // The endpoint segment here must match the server route exactly, because the
                    // path is built by plain string concatenation with no escaping.
                    var action = ApiHelper.apiHost + "/game/getEmpresaFuncaoRepositorMargens/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaFuncaoRepositorMargens(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends the restocker margins as a list of TipoProduto objects for one company.
        /// </summary>
        public async Task<string> AtuEmpresaFuncaoRepositorMargens(Usuario usuario, LoginHelper loginHelper, int id_empresa, List<TipoProduto> tipos_produtos)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Each TipoProduto becomes one JSON object inside "tipos_produtos", and its
                    // properties are serialized with Newtonsoft's default rules.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, tipos_produtos });

                    var action = ApiHelper.apiHost + "/game/atuEmpresaFuncaoRepositorMargens/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry reuses the same list reference, so the resent body
                                // reflects the list's contents at the time of the retry.
                                return AtuEmpresaFuncaoRepositorMargens(usuario, loginHelper, id_empresa, tipos_produtos).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends the restocker strategy configuration: a base strategy value, four strategy ids and
        /// a list of item entries, all in one request.
        /// </summary>
        public async Task<string> AtuEmpresaFuncaoRepositorEstrategias(Usuario usuario, LoginHelper loginHelper, int id_empresa, int estrategia_base, 
            int id_estrategia_1, int id_estrategia_2, int id_estrategia_3, int id_estrategia_4, List<FuncaoRepositorItens> repositores_itens)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Keys appear in the order the members are listed, so the body runs email,
                    // estrategia_base, id_estrategia_1 through id_estrategia_4, then
                    // repositores_itens. For example, the ids 1, 2, 3 and 4 serialize as
                    // "id_estrategia_1":1,…,"id_estrategia_4":4.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, estrategia_base, id_estrategia_1, id_estrategia_2, id_estrategia_3, id_estrategia_4, repositores_itens });

                    var action = ApiHelper.apiHost + "/game/atuEmpresaFuncaoRepositorEstrategias/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // All nine arguments are forwarded unchanged, so the retried
                                // request is the same as the first one.
                                return AtuEmpresaFuncaoRepositorEstrategias(usuario, loginHelper, id_empresa, estrategia_base, 
                                    id_estrategia_1, id_estrategia_2, id_estrategia_3, id_estrategia_4, repositores_itens).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the list of structures for one company with an email-only body.
        /// </summary>
        public async Task<string> GetEmpresaEstruturas(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // For id_empresa 9 the target is apiHost + "/game/getEmpresaEstruturas/9".
                    var action = ApiHelper.apiHost + "/game/getEmpresaEstruturas/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaEstruturas(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Asks the server to upgrade one structure of a company. Only the structure's
        /// cod_estrutura is read from the Estrutura object.
        /// </summary>
        public async Task<string> UpgradeEstruturaEmpresa(Usuario usuario, LoginHelper loginHelper, int id_empresa, Estrutura estrutura)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Unlike the other calls, the company id is also put in the body, next to
                    // cod_estrutura. A null estrutura throws here and is reported as the error
                    // marker.
                    var estruturaToUpgrade = new { email = usuario.email, id_empresa = id_empresa, cod_estrutura = estrutura.cod_estrutura };

                    string json = JsonConvert.SerializeObject(estruturaToUpgrade);

                    // The company id appears in both the path and the body, and both are taken
                    // from the same id_empresa argument, so they always match.
                    var action = ApiHelper.apiHost + "/game/upgradeEstruturaEmpresa/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The whole estrutura object is passed to the retry, which reads
                                // cod_estrutura again. The retried body therefore uses the
                                // object's value at that later moment.
                                return UpgradeEstruturaEmpresa(usuario, loginHelper, id_empresa, estrutura).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the services currently attached to one company, using the email-only body
        /// sequence.
        /// </summary>
        public async Task<string> GetEmpresaServicos(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // For id_empresa 2 the target is apiHost + "/game/getEmpresaServicos/2".
                    var action = ApiHelper.apiHost + "/game/getEmpresaServicos/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaServicos(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the service offers available to one company. The request has the same shape as the
        /// services read, with a different endpoint.
        /// </summary>
        public async Task<string> SearchOfertasServico(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // Only the endpoint segment differs from GetEmpresaServicos. Both send just
                    // the email, with the company id in the path.
                    var action = ApiHelper.apiHost + "/game/searchOfertasServico/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return SearchOfertasServico(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Contracts one service for a company for a number of rounds, taken from rodadas, and
        /// sends both values in the body.
        /// </summary>
        public async Task<string> ContratarServico(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_servico, int rodadas)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For example, id_servico 6 and rodadas 10 give a body shaped like
                    // {"email":…,"id_servico":6,"rodadas":10}. Zero or negative round counts are
                    // sent as given.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, id_servico, rodadas });

                    var action = ApiHelper.apiHost + "/game/contratarServico/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // Both the service id and the round count are forwarded unchanged
                                // to the retry.
                                return ContratarServico(usuario, loginHelper, id_empresa, id_servico, rodadas).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Cancels one service for a company. Only the service id travels in the body.
        /// </summary>
        public async Task<string> CancelarServico(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_servico)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For id_servico 6 the body is shaped like {"email":…,"id_servico":6}, without
                    // the round count used when contracting.
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, id_servico });

                    var action = ApiHelper.apiHost + "/game/cancelarServico/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return CancelarServico(usuario, loginHelper, id_empresa, id_servico).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the payable accounts prepared for the assistant for one company, using the
        /// email-only body sequence.
        /// </summary>
        public async Task<string> GetEmpresaContasAPagarAssistente(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // For id_empresa 5 the target is apiHost +
                    // "/game/getEmpresaContasAPagarAssistente/5".
                    var action = ApiHelper.apiHost + "/game/getEmpresaContasAPagarAssistente/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaContasAPagarAssistente(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Pays the selected accounts due in one round for a company. The round and the chosen
        /// account ids are sent together.
        /// </summary>
        public async Task<string> PagarTipoContaEmpresaAssistente(Usuario usuario, LoginHelper loginHelper, int id_empresa, int rodada_vencto, List<int> contas_selecionadas)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The account ids serialize as a plain JSON array. For example, rodada_vencto
                    // 3 with accounts 8 and 9 gives
                    // {"email":…,"rodada_vencto":3,"contas_selecionadas":[8,9]}. An empty list is
                    // sent as [].
                    string json = JsonConvert.SerializeObject(new { email = usuario.email, rodada_vencto, contas_selecionadas });

                    var action = ApiHelper.apiHost + "/game/pagarTipoContaEmpresaAssistente/" + id_empresa.ToString();

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry forwards the same round and list reference, so a list
                                // changed in between would be resent with its new contents.
                                return PagarTipoContaEmpresaAssistente(usuario, loginHelper, id_empresa, rodada_vencto, contas_selecionadas).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Reads the user's companies through an endpoint that takes no company id, so the user is
        /// identified only by the token and the email in the body.
        /// </summary>
        public async Task<string> GetPersonagemEmpresasSemRede(Usuario usuario, LoginHelper loginHelper)
        {
            try
            {
                using (var WC = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string json = JsonConvert.SerializeObject(new { email = usuario.email });

                    // This is the only path here without an id suffix. The URL is exactly apiHost
                    // + "/game/getPersonagemEmpresasSemRede".
                    var action = ApiHelper.apiHost + "/game/getPersonagemEmpresasSemRede";

                    using (var request = new HttpRequestMessage(HttpMethod.Post, action) { Content = new StringContent(json) })
                    {
                        HttpResponseMessage response = await WC.SendAsync(request);

                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // With no ids to forward, the retry repeats the request using just
                                // usuario and loginHelper.
                                return GetPersonagemEmpresasSemRede(usuario, loginHelper).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // As in every method here, the exception detail is dropped and only the error
                // marker reaches the caller.
                return "{retorno:\"error\"}";
            }
        }
    }
}
