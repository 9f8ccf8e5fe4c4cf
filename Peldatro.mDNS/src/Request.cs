/*
 * Represents one mDNS message. Parse reads the 12-byte header as six big-endian 16-bit fields,
 * then reads the question, answer and additional sections in that order, with each record starting
 * at the offset where the previous one ended. Any failure is rethrown as DataParseException.
 * ToByteArray writes the header and the questions added through AddQuery, and Status reads or sets
 * the status on those questions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.mDNS
{
    /// <summary>
    /// Класс запроса стандарта mDNS
    /// </summary>
    public class Request
    {

        Int16 transactionID;
        Int16 flags;
        List<RequestQuery> queryes = new List<RequestQuery>();
        List<RequestAnswer> answers = new List<RequestAnswer>();
        Int16 authorityCount;
        List<RequestAddition> additions = new List<RequestAddition>();

        public QueryStatus Status
        {
            // The first question speaks for the whole message; with no questions the status is
            // Unknown.
            get { if (queryes.Count != 0) return queryes[0].Status; else return QueryStatus.Unknown; }
            // Only questions already added are changed, so set this after the AddQuery calls.
            set { foreach (RequestQuery query in queryes) query.Status = value; }
        }

        public List<RequestAnswer> Answers
        {
            get { return answers; }
        }
        public List<RequestAddition> Additions
        {
            get { return additions; }
        }

        public void AddQuery(mDnsType type, QueryStatus queryStatus)
        {

            queryes.Add(new RequestQuery(type, queryStatus, ""));
        }

        public void AddQuery(mDnsType type, QueryStatus queryStatus, String domainNamePrefix)
        {
            queryes.Add(new RequestQuery(type, queryStatus, domainNamePrefix));
        }

        public void Parse(byte[] buffer)
        {
            int offs = 0;
            try
            {

                // BitConverter reads in host order, so each field is swapped from the big-endian
                // order used on the wire.
                transactionID = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;
                flags = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;
                Int16 questionCount = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;
                Int16 answerRRS = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;
                authorityCount = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;
                Int16 additionalRRS = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offs));
                offs += 2;

                RequestQuery query;
                // The lists are cleared so that reusing a Request for another packet does not mix
                // in old records.
                queryes.Clear();
                for (int i = 0; i < questionCount; i++)
                {
                    query = new RequestQuery();
                    // The same variable is passed as the by-value start and the ref end, so offs
                    // moves past each record in turn. A short or malformed packet throws, and the
                    // catch below wraps the error.
                    query.Parse(buffer, offs, ref offs);
                    queryes.Add(query);
                }

                RequestAnswer answer;
                answers.Clear();
                for (int i = 0; i < answerRRS; i++)
                {
                    answer = new RequestAnswer();
                    answer.Parse(buffer, offs, ref offs);
                    answers.Add(answer);
                }

                RequestAddition addition;
                additions.Clear();
                for (int i = 0; i < additionalRRS; i++)
                {
                    addition = new RequestAddition();
                    addition.Parse(buffer, offs, ref offs);
                    additions.Add(addition);
                }
            }
            catch (Exception ex)
            {
                throw new DataParseException(this.GetType().ToString(), ex);
            }

        }

        public byte[] ToByteArray()
        {
            //где-то были проблемы с местом на запись
            byte[] result = new byte[4096];

            // Starts at -1 because AddToByteArrayWithReorder increments before writing. After the
            // six header fields, offset is 11, the index of the last byte written.
            int offset = -1;

            Api.AddToByteArrayWithReorder(BitConverter.GetBytes(transactionID), ref result, ref offset);
            Api.AddToByteArrayWithReorder(BitConverter.GetBytes(flags), ref result, ref offset);
            Api.AddToByteArrayWithReorder(BitConverter.GetBytes((Int16)queryes.Count), ref result, ref offset);

            Api.AddToByteArrayWithReorder(BitConverter.GetBytes((Int16)answers.Count), ref result, ref offset);

            Api.AddToByteArrayWithReorder(BitConverter.GetBytes(authorityCount), ref result, ref offset);
            Api.AddToByteArrayWithReorder(BitConverter.GetBytes((Int16)additions.Count), ref result, ref offset);

            foreach (RequestQuery query in queryes)
            {
                byte[] qdata = query.ToByteArray();
                // Copies to the position just after the last byte written, then moves offset onto
                // the new last byte.
                System.Buffer.BlockCopy(qdata, 0, result, offset + 1, qdata.Length);
                offset += qdata.Length;
            }

            // Turning the last index into a length trims the buffer, so a message with no
            // questions comes out as 12 bytes.
            Array.Resize(ref result, ++offset);
            return result;

        }
        
    }
}
