/*
 * Wraps the game server's bank routes. Each public method sends one authenticated POST to
 * ApiHelper.apiHost + "/bank/..." and returns the raw response body as a string for the caller to
 * parse. All methods share one path: a fresh HttpClient, a Bearer header taken from
 * usuario.accessToken, a JSON body holding usuario.email plus the call's own fields, and the
 * company id in the URL path. On a 401 the shared GameApi refreshes the tokens and the same method
 * runs again with the same arguments. Other failures come back as fixed strings whose retorno is
 * "unauthorized" or "error", so callers check retorno rather than catch exceptions.
 */
using PriteMex.Helpers;
using Java.Lang;
using Java.Util.Zip;
using Microcharts;
using Org.Apache.Http;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static Android.Provider.MediaStore.Audio;
using Exception = System.Exception;

namespace PriteMex.Api
{
    /// <summary>
    /// Keeps no per-user state: the user, its tokens and the LoginHelper arrive as arguments on
    /// each call, and only the credentials string and the GameApi reference live in the instance.
    /// </summary>
    internal class BankApi
    {
        /// <summary>
        /// Base64 text of "key:secret", the payload format of an HTTP Basic Authorization header,
        /// computed once in the constructor.
        /// </summary>
        string credentials;
        /// <summary>
        /// GameApi whose TryRefreshToken each method here calls after a 401. If it is null, that
        /// path throws a null reference, which the surrounding catch reports as the "error" string.
        /// </summary>
        GameApi gameApi;
        public BankApi(GameApi gameApi)
        {
            var servKey = "YOUR_SERVICE_KEY";
            var servSec = "YOUR_SERVICE_SECRET";
            


            // Joins key and secret with a single colon and encodes them as ASCII, where any
            // non-ASCII character becomes '?'. The colon is the separator Basic authentication
            // expects between the two parts.
            byte[] binaryData = System.Text.Encoding.ASCII.GetBytes(servKey + ":" + servSec);
            this.credentials = System.Convert.ToBase64String(binaryData);
            this.gameApi = gameApi;
        }

        /// <summary>
        /// Fetches the loan data of company id_empresa. The body carries only the email, so the
        /// company is chosen by the path alone. Example: id_empresa = 12 posts to apiHost +
        /// "/bank/getBankEmprestimos/12".
        /// </summary>
        public async Task<string> GetBankEmprestimos(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)

        {

            // The try covers client creation, header setup and the send. A null usuario, an
            // unreachable host or a timeout therefore all end in the catch and yield the "error"
            // string instead of an exception.
            try
            {
                // Creates a new client and native handler for each call, and the using block
                // disposes them when the method returns. No connection is shared between calls or
                // with GameApi.
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    // The token is read when the call starts. A retry after a refresh therefore
                    // picks up the new access token that TryRefreshToken wrote into usuario.
                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Newtonsoft uses the anonymous object's property names as the JSON keys, so
                    // renaming a property changes the field name the server receives.
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email
                        }
                    );

                    
                    string URL = ApiHelper.apiHost + "/bank/getBankEmprestimos/" + id_empresa;



                    // The request message and its content are disposed at the end of this block,
                    // after the body has already been read into a string.
                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        // No media type is passed, so StringContent's default content type is used
                        // and the JSON is sent as the raw request body.
                        req.Content = new StringContent(data);

                        // The await completes for any status code; only transport failures throw.
                        // So 4xx and 5xx answers other than 401 fall through to the body return
                        // below.
                        var response = await WC.SendAsync(req);
                        // A 401 is the only status handled specially: it leads to a refresh
                        // attempt before anything is returned.
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {

                            // TryRefreshToken runs synchronously with the refresh token. When it
                            // returns true, it has already stored the new token pair in usuario
                            // and saved it through loginHelper.
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // Calls this method again with identical arguments and blocks on
                                // its result. If that call also gets a 401, it asks for another
                                // refresh, so the chain ends at the first non-401 answer or the
                                // first failed refresh.
                                return GetBankEmprestimos(usuario, loginHelper, id_empresa).Result;
                            }
                            // Reached only when the refresh fails. Callers tell it apart from a
                            // transport failure by the retorno value "unauthorized" instead of
                            // "error".
                            return "{retorno: \"unauthorized\"}";
                        }

                        // Returns the body unchanged whatever the status, so server-side error
                        // payloads reach the caller as-is.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends here, including one raised inside a retried call. The
                // exception detail is not passed on.
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Lists proposals for one company in a given round: both ids go in the path and the
        /// optional search text goes in the body. Example: id_empresa = 4, rodada = 2 posts to
        /// ".../bank/getBankPropostas/4/2". With search left null, the body contains "search":
        /// null, because Newtonsoft writes null members by default.
        /// </summary>
        public async Task<string> GetBankPropostas(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int rodada,  string search = null)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {

                            email = usuario.email,
                            search = search
                        }
                    );


                    // The path order is company, then round. Swapping the two ints still builds a
                    // well-formed URL, so callers must keep the order.
                    string URL = ApiHelper.apiHost + "/bank/getBankPropostas/" + id_empresa + "/" + rodada;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry forwards search too, so a filtered request stays
                                // filtered after a token refresh.
                                return GetBankPropostas(usuario, loginHelper, id_empresa, rodada, search).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }
        
        /// <summary>
        /// Approves or rejects proposal id_proposta of company id_empresa. aprovar is sent as JSON
        /// true or false, and motivo_rejeitado as text, or null when the caller passes null.
        /// </summary>
        public async Task<string> SetBankPropostaStatus(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_proposta, bool aprovar, string motivo_rejeitado)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // The proposal id is in the body, not the path, so the URL is the same for
                    // every proposal of a company.
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email,
                            id_proposta = id_proposta,
                            aprovar = aprovar,
                            motivo_rejeitado = motivo_rejeitado
                        }
                    );


                    string URL = ApiHelper.apiHost + "/bank/setBankPropostaStatus/" + id_empresa;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // All decision fields are sent again on the retry, so the repeated
                                // request carries the same approval and reason.
                                return SetBankPropostaStatus(usuario, loginHelper, id_empresa, id_proposta, aprovar, motivo_rejeitado).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Same shape as GetBankPropostas but for contracts: company and round in the path,
        /// optional search in the body. Example: id_empresa = 4, rodada = 3, search = "abc" posts
        /// {"email":…, "search":"abc"} to ".../bank/getBankContratos/4/3".
        /// </summary>
        public async Task<string> GetBankContratos(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int rodada, string search = null)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {

                            email = usuario.email,
                            search = search
                        }
                    );

                    
                    
                    

                    // The round is appended after a slash, so a rodada of 0 still produces a
                    // two-segment path ending in "/0".
                    string URL = ApiHelper.apiHost + "/bank/getBankContratos/" + id_empresa +"/"+rodada;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return GetBankContratos(usuario, loginHelper, id_empresa, rodada, search).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }


        /// <summary>
        /// Reads the credit-line data of company id_empresa. The body holds only the email, and the
        /// single path segment chooses the company.
        /// </summary>
        public async Task<string> GetBankLinhasCredito(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email
                        }
                    );



                    string URL = ApiHelper.apiHost + "/bank/getBankLinhasCredito/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return GetBankLinhasCredito(usuario, loginHelper, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        // The whole body is read into one string before the client is disposed at
                        // the end of the using blocks.
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Creates a loan credit line for id_empresa. The value range, the installment range and
        /// the per-installment rate are forwarded exactly as given; this method does not compare
        /// the min values with the max values.
        /// </summary>
        public async Task<string> criarLinhaCreditoEmprestimo(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, string nome_linha, float min_vr_credito, float max_vr_credito, int min_qtde_parcelas, int max_qtde_parcelas, float perc_taxa_parcela, bool exige_garantia)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // financiavel is fixed at 1 in the body and is not a parameter, so every line
                    // created through this method is sent with that value.
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email,
                            nome_linha = nome_linha,
                            min_vr_credito = min_vr_credito,
                            max_vr_credito = max_vr_credito,
                            min_qtde_parcelas = min_qtde_parcelas,
                            max_qtde_parcelas = max_qtde_parcelas,
                            perc_taxa_parcela = perc_taxa_parcela,
                            exige_garantia = exige_garantia,
                            financiavel = 1
                        }
                    );



                    // Only the company goes in the path; the new line's name and limits travel in
                    // the body.
                    string URL = ApiHelper.apiHost + "/bank/criarLinhaCreditoEmprestimo/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return criarLinhaCreditoEmprestimo(usuario, loginHelper, id_empresa, nome_linha, min_vr_credito, max_vr_credito, min_qtde_parcelas, max_qtde_parcelas, perc_taxa_parcela, exige_garantia).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Updates an existing credit line, identified by id_produto_financeiro in the body and by
        /// company id_empresa in the path. Here id_produto_financeiro comes before id_empresa in
        /// the parameter list, and both are ints, so a call with the two swapped still compiles.
        /// </summary>
        public async Task<string> alterarLinhaCreditoEmprestimo(Models.Usuario usuario, LoginHelper loginHelper, int id_produto_financeiro, int id_empresa, string nome_linha, float min_vr_credito, float max_vr_credito, int min_qtde_parcelas, int max_qtde_parcelas, float perc_taxa_parcela, bool exige_garantia)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    // Carries the same limit fields as creation plus id_produto_financeiro, but no
                    // financiavel field.
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email,
                            id_produto_financeiro = id_produto_financeiro,
                            nome_linha = nome_linha,
                            min_vr_credito = min_vr_credito,
                            max_vr_credito = max_vr_credito,
                            min_qtde_parcelas = min_qtde_parcelas,
                            max_qtde_parcelas = max_qtde_parcelas,
                            perc_taxa_parcela = perc_taxa_parcela,
                            exige_garantia = exige_garantia,
                           
                        }
                    );


                    string URL = ApiHelper.apiHost + "/bank/alterarLinhaCreditoEmprestimo/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // The retry passes the product id and company id in the same order
                                // as received, so the repeated request targets the same line.
                                return alterarLinhaCreditoEmprestimo(usuario, loginHelper, id_produto_financeiro, id_empresa, nome_linha, min_vr_credito, max_vr_credito, min_qtde_parcelas, max_qtde_parcelas, perc_taxa_parcela, exige_garantia).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Removes credit line id_produto_financeiro of company id_empresa, with the product id
        /// first as in the update call. Example: arguments (…, 9, 4) post {"email":…,
        /// "id_produto_financeiro":9} to ".../bank/removerLinhaCreditoEmprestimo/4".
        /// </summary>
        public async Task<string> removerLinhaCreditoEmprestimo(Models.Usuario usuario, LoginHelper loginHelper, int id_produto_financeiro, int id_empresa)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email,
                            id_produto_financeiro = id_produto_financeiro
                        }
                    );


                    string URL = ApiHelper.apiHost + "/bank/removerLinhaCreditoEmprestimo/" + id_empresa;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return removerLinhaCreditoEmprestimo(usuario, loginHelper, id_produto_financeiro, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Fetches the criteria data for the company's credit lines from the
        /// getBankLinhasCreditoCriterios route. Only the company id in the path selects it.
        /// </summary>
        public async Task<string> GetBankLinhasCreditoCriterios(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email
                        }
                    );



                    string URL = ApiHelper.apiHost + "/bank/getBankLinhasCreditoCriterios/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return GetBankLinhasCreditoCriterios(usuario, loginHelper, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Saves four criteria values for credit line id_produto_financeiro. faturamento_min is a
        /// double while the other three are ints; all four go in the body with the product id, and
        /// the company id goes in the path.
        /// </summary>
        public async Task<string> SetBankLinhasCreditoCriterios(Models.Usuario usuario, LoginHelper loginHelper, int id_produto_financeiro, int id_empresa, double faturamento_min, int score_min, int tempo_atividade_min, int max_contratos_ativos)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            email = usuario.email,
                            id_produto_financeiro = id_produto_financeiro,
                            faturamento_min = faturamento_min,
                            score_min = score_min,
                            tempo_atividade_min = tempo_atividade_min,
                            max_contratos_ativos = max_contratos_ativos,
                           
                        }
                    );


                    string URL = ApiHelper.apiHost + "/bank/setBankLinhasCreditoCriterios/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                // Resends all criteria values unchanged, so the retried request
                                // carries the same limits as the first attempt.
                                return SetBankLinhasCreditoCriterios(usuario, loginHelper,id_produto_financeiro, id_empresa, faturamento_min, score_min, tempo_atividade_min, max_contratos_ativos).Result;
                            }


                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Takes only the company id: unlike GetBankPropostas there is no round or search
        /// parameter, so the URL has a single id segment and the body only the email.
        /// </summary>
        public async Task<string> GetBankPropostasPorRodada(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {

                            email = usuario.email
                        }
                    );



                    string URL = ApiHelper.apiHost + "/bank/getBankPropostasPorRodada/" + id_empresa;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return GetBankPropostasPorRodada(usuario, loginHelper, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Contract counterpart of GetBankPropostasPorRodada, with the same single-segment URL and
        /// email-only body.
        /// </summary>
        public async Task<string> GetBankContratosPorRodada(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {

                            email = usuario.email
                        }
                    );



                    string URL = ApiHelper.apiHost + "/bank/getBankContratosPorRodada/" + id_empresa;



                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return GetBankContratosPorRodada(usuario, loginHelper, id_empresa).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                return "{retorno:\"error\"}";
            }
        }

        /// <summary>
        /// Cancels contract id_contrato of company id_empresa. The contract id travels in the body
        /// and the company id in the path.
        /// </summary>
        public async Task<string> CancelarContratoEmprestimo(Models.Usuario usuario, LoginHelper loginHelper, int id_empresa, int id_contrato)

        {

            try
            {
                using (var WC = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {

                    WC.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", usuario.accessToken);
                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {

                            email = usuario.email,
                            id_contrato = id_contrato
                        }
                    );


                    // Unlike the getBank… routes, this route name begins in lower case, and it is
                    // sent exactly as written.
                    string URL = ApiHelper.apiHost + "/bank/cancelarContratoEmprestimo/" + id_empresa;


                    using (var req = new HttpRequestMessage(HttpMethod.Post, URL))
                    {
                        req.Content = new StringContent(data);

                        var response = await WC.SendAsync(req);
                        if (response.StatusCode == (System.Net.HttpStatusCode)401)
                        {
                            if (gameApi.TryRefreshToken(usuario, loginHelper))
                            {
                                return CancelarContratoEmprestimo(usuario, loginHelper, id_empresa, id_contrato).Result;
                            }
                            return "{retorno: \"unauthorized\"}";
                        }

                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception e)
            {
                // The fixed error string carries no detail, so the caller cannot tell a
                // cancellation that failed in transit from any other exception.
                return "{retorno:\"error\"}";
            }
        }
    }
}
