/*
 * Wraps a set of server routes under /game/ as methods on the partial GameApi class, each
 * returning the server's reply as raw text. Every method takes the same path: it serializes an
 * anonymous object holding usuario.email plus its own fields, appends an id to a route under
 * ApiHelper.apiHost, and sends a POST with the user's bearer token. A 401 reply triggers
 * TryRefreshToken; if that returns true, the same method is called again with the same arguments,
 * and if it returns false, a fixed unauthorized marker string is returned. Any exception becomes a
 * fixed error marker string, so each method hands back a string in every case and callers must
 * inspect the text.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using PriteMex.Helpers;
using PriteMex.Models;
using ModernHttpClient;
using Newtonsoft.Json;

namespace PriteMex.Api
{
    internal partial class GameApi
    {
        /// <summary>
        /// Posts rodada_vencto and the selected account ids for network id_rede to
        /// pagarTipoContaRedeEmpresasAssistente. It returns the reply text, the unauthorized marker
        /// or the error marker. The list holds ints, so the ids serialize as JSON numbers, unlike
        /// the string list taken by PagarTipoContaRedeEmpresasGerente.
        /// </summary>
        public async Task<string> PagarTipoContaRedeEmpresasAssistente(Usuario usuario, LoginHelper loginHelper, int id_rede, int rodada_vencto, System.Collections.Generic.List<int> contas_selecionadas)
        {
            // Building the client, reading usuario, sending the request and the retry all sit
            // inside this try. A null usuario or a network failure therefore ends at the catch and
            // yields the error marker instead of propagating to the caller.
            try
            {
                // A new client with a NativeMessageHandler is created for each call and disposed
                // when the using block ends, so nothing, including the header set below, is shared
                // between calls.
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    // The token is read from usuario at this moment. The retry after a 401 builds
                    // a new client and reads usuario.accessToken again, so the second attempt
                    // carries whatever token is stored there after TryRefreshToken.
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Json.NET uses the anonymous property names as JSON keys. With email E,
                    // rodada_vencto = 3 and ids 4 and 9, this gives
                    // {"id_user":E,"rodada_vencto":3,"contas_selecionadas":[4,9]}. A null list is
                    // written as null and an empty list as [].
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, rodada_vencto = rodada_vencto, contas_selecionadas = contas_selecionadas });

                    // The id travels in the path, not the body. For example, id_rede = 12 gives
                    // ApiHelper.apiHost + "/game/pagarTipoContaRedeEmpresasAssistente/12", and a
                    // negative id is appended with its minus sign.
                    string host = ApiHelper.apiHost + "/game/pagarTipoContaRedeEmpresasAssistente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        // StringContent built without an encoding or media type sends the JSON as
                        // UTF-8 labelled text/plain. Every method here builds its content the same
                        // way.
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        // Only 401 gets special handling. Every other status, success or failure,
                        // goes to the else branch.
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            // TryRefreshToken is called synchronously, and only its bool result
                            // decides between retrying and giving up.
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry calls this same method with the same arguments and
                                // blocks on .Result. If the retry draws another 401 and the
                                // refresh succeeds again, it recurses once more, so the number of
                                // attempts depends on how many consecutive refreshes succeed.
                                return PagarTipoContaRedeEmpresasAssistente(usuario, loginHelper, id_rede, rodada_vencto, contas_selecionadas).Result;
                            }
                            else
                            {
                                // This fixed marker is returned when the refresh reports failure.
                                // No exception or status code reaches the caller, so the caller
                                // can tell this case apart only by the text.
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            // The body is returned unchanged whatever the status, so the text of a
                            // 404 or 500 reply reaches the caller and the status code itself is
                            // discarded.
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Every exception collapses to this marker, and nothing from the exception is
                // kept.
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts only id_user to getRedeEmpresasContasAPagarGerente for network id_rede and returns
        /// the reply text. It uses the same 401 refresh-and-retry and marker handling as
        /// PagarTipoContaRedeEmpresasAssistente.
        /// </summary>
        public async Task<string> GetRedeEmpresasContasAPagarGerente(Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The body carries just the email, for example {"id_user":E}, or
                    // {"id_user":null} when usuario.email is null.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getRedeEmpresasContasAPagarGerente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry passes id_rede unchanged, so the repeated request hits
                                // the same route and id.
                                return GetRedeEmpresasContasAPagarGerente(usuario, loginHelper, id_rede).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Same shape as GetRedeEmpresasContasAPagarGerente; only the route,
        /// getRedeEmpresasContasAReceberGerente, differs.
        /// </summary>
        public async Task<string> GetRedeEmpresasContasAReceberGerente(Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Only id_user is sent; the network is identified solely by the id in the path
                    // built below.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getRedeEmpresasContasAReceberGerente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The nested call has its own try and catch, so if it fails it
                                // returns the error marker, and .Result hands that string back
                                // here like any reply.
                                return GetRedeEmpresasContasAReceberGerente(usuario, loginHelper, id_rede).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Gerente counterpart of PagarTipoContaRedeEmpresasAssistente. It uses the same body keys
        /// and retry handling, posts to a different route, and takes contas_selecionadas as a list
        /// of strings.
        /// </summary>
        public async Task<string> PagarTipoContaRedeEmpresasGerente(Usuario usuario, LoginHelper loginHelper, int id_rede, int rodada_vencto, System.Collections.Generic.List<string> contas_selecionadas)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Because the list is List<string>, ids "4" and "9" serialize as ["4","9"],
                    // quoted, where the Assistente variant sends [4,9].
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, rodada_vencto = rodada_vencto, contas_selecionadas = contas_selecionadas });

                    string host = ApiHelper.apiHost + "/game/pagarTipoContaRedeEmpresasGerente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry serializes contas_selecionadas again from the list it
                                // was given, so the second body reflects the list's contents at
                                // the moment of the retry.
                                return PagarTipoContaRedeEmpresasGerente(usuario, loginHelper, id_rede, rodada_vencto, contas_selecionadas).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts id_user to getRedeEmpresasPublicidadesGerente for id_rede and returns the reply
        /// text or one of the two marker strings.
        /// </summary>
        public async Task<string> GetRedeEmpresasPublicidadesGerente(Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getRedeEmpresasPublicidadesGerente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // A failed refresh inside the nested call returns that call's
                                // unauthorized marker, which passes out through this return
                                // unchanged.
                                return GetRedeEmpresasPublicidadesGerente(usuario, loginHelper, id_rede).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts a list of int pairs for network id_rede to pagarPublicidadesRedeEmpresasGerente.
        /// Its retry and marker handling match the other methods.
        /// </summary>
        public async Task<string> PagarPublicidadesRedeEmpresasGerente(Usuario usuario, LoginHelper loginHelper, int id_rede, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int,int>> servicos_selecionados)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // Json.NET writes each KeyValuePair as an object with Key and Value
                    // properties. Pairs (3,1) and (5,2) therefore become
                    // "servicos_selecionados":[{"Key":3,"Value":1},{"Key":5,"Value":2}]. Repeated
                    // keys are all sent, since a List keeps duplicates.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, servicos_selecionados = servicos_selecionados });

                    string host = ApiHelper.apiHost + "/game/pagarPublicidadesRedeEmpresasGerente/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return PagarPublicidadesRedeEmpresasGerente(usuario, loginHelper, id_rede, servicos_selecionados).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts id_user to getRedeEmpresasSaldosUnidades for id_rede and returns the reply text.
        /// </summary>
        public async Task<string> GetRedeEmpresasSaldosUnidades(Usuario usuario, LoginHelper loginHelper, int id_rede)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getRedeEmpresasSaldosUnidades/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetRedeEmpresasSaldosUnidades(usuario, loginHelper, id_rede).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            // A successful reply with an empty body yields an empty string, which
                            // differs from both marker strings.
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts valor and the target unit ids for network id_rede. The route used is
        /// transferirDinheiroRedeEmpresasUnidades, so searching for the method name will not find
        /// the route text, and the reverse.
        /// </summary>
        public async Task<string> TransferirValorRedeEmpresasUnidades(Usuario usuario, LoginHelper loginHelper, int id_rede, float valor, System.Collections.Generic.List<int> unidades)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // valor is a float, which Json.NET writes as a JSON number with a dot
                    // separator in any culture. For example, valor 150.5f with unidades 2 and 7
                    // gives "valor":150.5,"unidades":[2,7]. A null unidades list is sent as null.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, valor = valor, unidades = unidades });

                    string host = ApiHelper.apiHost + "/game/transferirDinheiroRedeEmpresasUnidades/" + id_rede;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry reuses the same valor and unidades, so the body of the
                                // second request matches the first.
                                return TransferirValorRedeEmpresasUnidades(usuario, loginHelper, id_rede, valor, unidades).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// From here on the path id is id_empresa rather than id_rede; the request, retry and
        /// marker handling stay the same. This method posts id_user to getEmpresaFormasPagtoResumo.
        /// </summary>
        public async Task<string> GetEmpresaFormasPagtoResumo(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    // For example, id_empresa = 5 gives ApiHelper.apiHost +
                    // "/game/getEmpresaFormasPagtoResumo/5".
                    string host = ApiHelper.apiHost + "/game/getEmpresaFormasPagtoResumo/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaFormasPagtoResumo(usuario, loginHelper, id_empresa).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Same as GetEmpresaFormasPagtoResumo except for the route, getEmpresaFormasPagto.
        /// </summary>
        public async Task<string> GetEmpresaFormasPagto(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getEmpresaFormasPagto/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaFormasPagto(usuario, loginHelper, id_empresa).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Sends id_tipo_produto in the body while id_empresa goes in the path. The route is
        /// searchOfertasFormasPagto, with a plural form that the method name does not have.
        /// </summary>
        public async Task<string> SearchOfertasFormaPagto(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_tipo_produto)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For example, id_tipo_produto = 2 gives {"id_user":E,"id_tipo_produto":2}.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, id_tipo_produto = id_tipo_produto });

                    string host = ApiHelper.apiHost + "/game/searchOfertasFormasPagto/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return SearchOfertasFormaPagto(usuario, loginHelper, id_empresa,id_tipo_produto).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Posts id_produto_financeiro, qtde_parcelas and perc_juros_parcela to
        /// contratarFormasPagto for id_empresa. Its body layout is identical to
        /// AtualizarFormaPagto; only the route differs.
        /// </summary>
        public async Task<string> ContratarFormaPagto(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_produto_financeiro, int qtde_parcelas, float perc_juros_parcela)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For example, values 8, 12 and 1.5f give
                    // {"id_user":E,"id_produto_financeiro":8,"qtde_parcelas":12,"perc_juros_parcela":1.5}.
                    // Nothing here checks the values, so zero or negative numbers are sent as
                    // given.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, id_produto_financeiro = id_produto_financeiro, qtde_parcelas = qtde_parcelas, perc_juros_parcela = perc_juros_parcela });

                    string host = ApiHelper.apiHost + "/game/contratarFormasPagto/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The request is sent a second time only after the first drew a
                                // 401 and the refresh returned true.
                                return ContratarFormaPagto(usuario, loginHelper,id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Same body and handling as ContratarFormaPagto, posted to atualizarFormaPagto, whose
        /// route name is singular.
        /// </summary>
        public async Task<string> AtualizarFormaPagto(Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_produto_financeiro, int qtde_parcelas, float perc_juros_parcela)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // The keys match ContratarFormaPagto exactly, so a change to one body's layout
                    // needs the same change in the other to keep them aligned.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, id_produto_financeiro = id_produto_financeiro, qtde_parcelas = qtde_parcelas, perc_juros_parcela = perc_juros_parcela });

                    string host = ApiHelper.apiHost + "/game/atualizarFormaPagto/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return AtualizarFormaPagto(usuario, loginHelper,id_empresa, id_produto_financeiro, qtde_parcelas, perc_juros_parcela).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts id_user and id_produto_financeiro to cancelarFormaPagto for id_empresa.
        /// </summary>
        public async Task<string> CancelarFormaPagto(Usuario usuario, LoginHelper loginHelper,int id_empresa, int id_produto_financeiro)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    // For example, id_produto_financeiro = 8 gives
                    // {"id_user":E,"id_produto_financeiro":8}.
                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email, id_produto_financeiro = id_produto_financeiro });

                    string host = ApiHelper.apiHost + "/game/cancelarFormaPagto/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return CancelarFormaPagto(usuario, loginHelper, id_empresa,id_produto_financeiro).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Posts id_user to getEmpresaCaixas for id_empresa and returns the reply text.
        /// </summary>
        public async Task<string> GetEmpresaCaixas(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getEmpresaCaixas/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaCaixas(usuario, loginHelper, id_empresa).Result;
                            }
                            else
                            {
                                return "{retorno: \"unauthorized\"}";
                            }
                        }
                        else
                        {
                            // As elsewhere, this is the raw body, so any parsing and status checks
                            // fall to the caller.
                            return response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Posts id_user to getEmpresaAlertas for id_empresa; the handling matches
        /// GetEmpresaCaixas.
        /// </summary>
        public async Task<string> GetEmpresaAlertas(Usuario usuario, LoginHelper loginHelper, int id_empresa)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getEmpresaAlertas/" + id_empresa;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetEmpresaAlertas(usuario, loginHelper, id_empresa).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
        /// <summary>
        /// Here the path id becomes id_personagem; the request shape is unchanged and the route is
        /// getPersonagemAlertas.
        /// </summary>
        public async Task<string> GetPersonagemAlertas(Usuario usuario, LoginHelper loginHelper, int id_personagem)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    // For example, id_personagem = 40 gives ApiHelper.apiHost +
                    // "/game/getPersonagemAlertas/40".
                    string host = ApiHelper.apiHost + "/game/getPersonagemAlertas/" + id_personagem;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                return GetPersonagemAlertas(usuario, loginHelper, id_personagem).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Posts id_user to getNovidades for id_personagem and returns the reply text or a marker
        /// string.
        /// </summary>
        public async Task<string> GetNovidades(Usuario usuario, LoginHelper loginHelper, int id_personagem)
        {
            try
            {
                using (HttpClient WC = new HttpClient(new NativeMessageHandler()))
                {
                    WC.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", usuario.accessToken);

                    string body = JsonConvert.SerializeObject(new { id_user = usuario.email });

                    string host = ApiHelper.apiHost + "/game/getNovidades/" + id_personagem;

                    using (var req = new HttpRequestMessage(HttpMethod.Post, host))
                    {
                        req.Content = new StringContent(body);
                        HttpResponseMessage response = await WC.SendAsync(req);
                        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (TryRefreshToken(usuario, loginHelper))
                            {
                                // The nested call catches its own exceptions, so this .Result
                                // receives a string: the reply, the unauthorized marker or the
                                // error marker.
                                return GetNovidades(usuario, loginHelper, id_personagem).Result;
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
            catch (Exception ex)
            {
                return "{retorno:\"error\"}";
            }
        }
    }
}
