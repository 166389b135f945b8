/*
 * Acts as a second logged-in user over a TCP line protocol. Each request is one tab-separated line
 * holding a verb, a call id and escaped fields. A background reader thread sorts incoming lines
 * into replies, keyed by call id, or into a list of unsolicited pushes. Send writes under a lock
 * on the writer and then waits on the reply table until the reader files the matching id;
 * WaitForPush waits on the push list the same way. Both give up after 15 seconds, polling every
 * 200 ms. Construction connects and starts the reader, the public constructor logs in, and Dispose
 * logs out before closing the socket.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fetion.Tests
{
    /// <summary>
    /// A second user for the tests: speaks the server stand-in's line protocol directly (see the comment at the top
    /// of stubs/FetionServer/Program.cs), so that the program under test sees another client's messages, presence
    /// and requests.
    /// </summary>
    public class PeerClient : IDisposable
    {
        private TcpClient _client;
        private StreamWriter _writer;
        /// <summary>
        /// Ids are taken by pre-increment under the _replies lock, so the first request carries
        /// 1001 and concurrent senders never share an id.
        /// </summary>
        private int _callId = 1000;
        /// <summary>
        /// Maps a call id string to that reply's fields, status first; the reader thread writes it
        /// and Send reads it, both under a lock on this table, which is also the monitor Send waits
        /// on.
        /// </summary>
        private Hashtable _replies = new Hashtable();
        /// <summary>
        /// Push lines as full field arrays, event name first; each entry stays until a WaitForPush
        /// call matches and removes it.
        /// </summary>
        private ArrayList _pushes = new ArrayList();

        /// <summary>
        /// Only connects and starts the reader; it sends nothing, so Register can issue a request
        /// on a connection that is not logged in.
        /// </summary>
        private PeerClient()
        {
            _client = new TcpClient("127.0.0.1", FetionFixture.Instance.Port);
            // UTF-8 without a byte-order mark, so the first line on the wire starts directly with
            // the verb.
            _writer = new StreamWriter(_client.GetStream(), new UTF8Encoding(false));
            // Ends every line with a bare LF instead of the platform newline.
            _writer.NewLine = "\n";
            Thread reader = new Thread(new ThreadStart(Read));
            // Background, so a reader blocked in ReadLine does not keep the test process alive.
            reader.IsBackground = true;
            reader.Start();
        }

        public PeerClient(string account, string password) : this()
        {
            string[] reply = Send("LOGIN", account, password, "3.3.0", "PC");
            if (reply[0] != "200")
                throw new Exception("peer login failed: " + string.Join(" ", reply));
        }

        /// <summary>Creates an account on the server (a fresh user for a test) and logs it in.</summary>
        public static PeerClient Register(string mobile, string password, string nick)
        {
            PeerClient setup = new PeerClient();
            // The setup connection is closed before its status is checked; 409 is accepted as well
            // as 200, and in both cases a new connection logs in with the same credentials.
            string[] reply = setup.Send("REGISTER", mobile, password, nick, "1");
            setup._client.Close();
            if (reply[0] != "200" && reply[0] != "409")
                throw new Exception("register failed: " + string.Join(" ", reply));
            return new PeerClient(mobile, password);
        }

        /// <summary>Sends a request and returns the reply: status, then the fields.</summary>
        public string[] Send(string verb, params string[] fields)
        {
            string id;
            lock (_replies)
            {
                id = (++_callId).ToString();
            }
            // Only the fields pass through Escape; the verb and id are written raw, so a verb must
            // not hold a tab or line break.
            StringBuilder line = new StringBuilder(verb + "\t" + id);
            foreach (string f in fields)
                line.Append("\t").Append(Escape(f));
            // Locking the writer keeps lines from concurrent senders from interleaving.
            lock (_writer)
            {
                _writer.WriteLine(line.ToString());
                _writer.Flush();
            }
            // The deadline is checked before each 200 ms wait, so a missing reply throws
            // TimeoutException after roughly 15 seconds.
            DateTime end = DateTime.Now.AddSeconds(15);
            lock (_replies)
            {
                while (!_replies.ContainsKey(id))
                {
                    if (DateTime.Now > end) throw new TimeoutException("no reply to " + verb);
                    // Wait releases the lock so the reader can file the reply, and the reader's
                    // PulseAll wakes this loop before the 200 ms are up.
                    Monitor.Wait(_replies, 200);
                }
                return (string[])_replies[id];
            }
        }

        /// <summary>Waits for a push of the given event whose fields contain the text; returns its fields.</summary>
        public string[] WaitForPush(string eventName, string containing)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            lock (_pushes)
            {
                while (true)
                {
                    // The pattern is matched against all fields joined by tabs, so it can span a
                    // field boundary, e.g. a URI, a tab, then a status code. Only the first match
                    // is taken, so two waits for the same push consume two separate pushes.
                    foreach (string[] p in _pushes)
                        if (p[0] == eventName && string.Join("\t", p).Contains(containing))
                        {
                            // Removing during the foreach is harmless because the method returns
                            // at once.
                            _pushes.Remove(p);
                            return p;
                        }
                    if (DateTime.Now > end) throw new TimeoutException("no " + eventName + " push with " + containing);
                    Monitor.Wait(_pushes, 200);
                }
            }
        }

        private void Read()
        {
            try
            {
                StreamReader reader = new StreamReader(_client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Splits before unescaping, so an escaped tab inside a field stays within one
                    // part.
                    string[] parts = line.Split('\t');
                    for (int i = 0; i < parts.Length; i++)
                        parts[i] = Unescape(parts[i]);
                    // A line with more than one field whose first field starts with a digit is a
                    // reply: that field is the call id and the rest, status first, is the reply.
                    // Any other line, including an empty one (one empty field), is a push.
                    if (parts.Length > 1 && char.IsDigit(parts[0][0]))
                    {
                        string[] reply = new string[parts.Length - 1];
                        Array.Copy(parts, 1, reply, 0, reply.Length);
                        lock (_replies) { _replies[parts[0]] = reply; Monitor.PulseAll(_replies); }
                    }
                    else
                    {
                        lock (_pushes) { _pushes.Add(parts); Monitor.PulseAll(_pushes); }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        private static string Escape(string s)
        {
            // Backslashes are doubled first so the ones added for tab, LF and CR are not doubled
            // again; a field of a, tab, b goes out as a, backslash, t, b.
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                // A backslash before t, n or r yields that control character, and before any other
                // character yields that character, so a doubled backslash gives one. A lone
                // trailing backslash is kept.
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    b.Append(s[i]);
            }
            return b.ToString();
        }

        public void Dispose()
        {
            // A failed LOGOUT, such as a timeout or a closed connection, is swallowed so Close is
            // still reached.
            try { Send("LOGOUT"); } catch (Exception) { }
            _client.Close();
        }
    }
}
