// Stand-in for the FM.IceLink conference (the conference library cannot be had here, and a whole
// WebRTC stack would outgrow its callers). It does no network I/O: Link raises OnLinkInit and then
// OnLinkOfferAnswer with a real SDP offer (one audio section, random ICE credentials, the
// DtlsCertificate's fingerprint, a host candidate on 127.0.0.1, candidates always inside the SDP);
// ReceiveOfferAnswer checks the answer and raises OnLinkUp, or OnLinkDown with the reason;
// UnlinkAll raises OnLinkDown with no exception for each link. Each step is logged through
// VALMEBEX.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using FM.IceLink.WebRTC;
using VALMEBEX;

namespace FM.IceLink
{
    public enum CandidateMode
    {
        Silent,
        Disabled
    }

    public class OfferAnswer
    {
        public bool IsOffer { get; set; }
        public string SdpMessage { get; set; }
        public string TieBreaker { get; set; }
    }

    public class Link
    {
        internal Link(string peerId)
        {
            PeerId = peerId;
        }

        internal string PeerId { get; private set; }
    }

    public class LinkInitArgs
    {
    }

    public class LinkUpArgs
    {
    }

    public class LinkDownArgs
    {
        /// <summary>
        /// Why the link went down; null when it was simply unlinked.
        /// </summary>
        public Exception Exception { get; internal set; }
    }

    public class LinkOfferAnswerArgs
    {
        public string PeerId { get; internal set; }
        public OfferAnswer OfferAnswer { get; internal set; }
    }

    public class Conference
    {
        private static readonly Regex FingerprintLine = new Regex("^a=fingerprint:sha-256 ([0-9A-Fa-f]{2}:){31}[0-9A-Fa-f]{2}$", RegexOptions.Multiline);

        private readonly AudioStream m_audioStream;
        private readonly Dictionary<string, Link> m_links = new Dictionary<string, Link>();

        /// <summary>
        /// serverAddress is the STUN server; the stand-in never contacts it.
        /// </summary>
        public Conference(string serverAddress, AudioStream audioStream)
        {
            m_audioStream = audioStream;
            Log.Info("IceLink: conference created (STUN " + serverAddress + ", not contacted).");
        }

        public Certificate DtlsCertificate { get; set; }

        public CandidateMode CandidateMode { get; set; }

        public event SingleAction<LinkInitArgs> OnLinkInit;
        public event SingleAction<LinkUpArgs> OnLinkUp;
        public event SingleAction<LinkDownArgs> OnLinkDown;
        public event SingleAction<LinkOfferAnswerArgs> OnLinkOfferAnswer;

        public Link[] GetLinks()
        {
            lock (m_links)
                return m_links.Values.ToArray();
        }

        /// <summary>
        /// Starts a link to peerId as the offerer; a link that already exists is replaced.
        /// </summary>
        public void Link(string peerId)
        {
            lock (m_links)
                m_links[peerId] = new Link(peerId);
            Log.Info("IceLink: linking to peer " + peerId + ".");
            Raise(OnLinkInit, new LinkInitArgs());

            OfferAnswer offer = new OfferAnswer { IsOffer = true, SdpMessage = CreateOffer(), TieBreaker = Guid.NewGuid().ToString() };
            Log.Debug("IceLink: offer for peer " + peerId + ":\r\n" + offer.SdpMessage);
            Raise(OnLinkOfferAnswer, new LinkOfferAnswerArgs { PeerId = peerId, OfferAnswer = offer });
        }

        /// <summary>
        /// Takes the peer's answer; throws for a peer with no link. A usable answer brings the link
        /// up; anything else takes it down with the reason.
        /// </summary>
        public void ReceiveOfferAnswer(OfferAnswer offerAnswer, string peerId)
        {
            Link link;
            lock (m_links)
            {
                if (!m_links.TryGetValue(peerId ?? string.Empty, out link))
                    throw new Exception("No link to peer " + peerId + ".");
            }

            string problem = CheckAnswer(offerAnswer);
            if (problem != null)
            {
                lock (m_links)
                    m_links.Remove(peerId);
                Log.Warn("IceLink: link to peer " + peerId + " failed: " + problem);
                Raise(OnLinkDown, new LinkDownArgs { Exception = new Exception(problem) });
                return;
            }

            m_audioStream.LocalStream.CreateRenderProvider();
            Log.Info("IceLink: link to peer " + peerId + " is up.");
            Raise(OnLinkUp, new LinkUpArgs());
        }

        public void UnlinkAll()
        {
            Link[] links;
            lock (m_links)
            {
                links = m_links.Values.ToArray();
                m_links.Clear();
            }

            foreach (Link link in links)
            {
                Log.Info("IceLink: unlinked peer " + link.PeerId + ".");
                Raise(OnLinkDown, new LinkDownArgs());
            }
        }

        private string CreateOffer()
        {
            int port = RandomNumberGenerator.GetInt32(49152, 65536);
            StringBuilder sdp = new StringBuilder();
            sdp.Append("v=0\r\n");
            sdp.Append("o=- " + RandomNumberGenerator.GetInt32(int.MaxValue) + " 1 IN IP4 127.0.0.1\r\n");
            sdp.Append("s=-\r\nt=0 0\r\n");
            sdp.Append("m=audio " + port + " UDP/TLS/RTP/SAVPF 111 0\r\n");
            sdp.Append("c=IN IP4 127.0.0.1\r\n");
            sdp.Append("a=mid:0\r\n");
            sdp.Append("a=rtpmap:111 opus/48000/2\r\n");
            sdp.Append("a=rtpmap:0 PCMU/8000\r\n");
            sdp.Append("a=ice-ufrag:" + RandomToken(8) + "\r\n");
            sdp.Append("a=ice-pwd:" + RandomToken(24) + "\r\n");
            sdp.Append("a=fingerprint:sha-256 " + DtlsCertificate.Fingerprint + "\r\n");
            sdp.Append("a=setup:actpass\r\n");
            sdp.Append("a=sendrecv\r\n");
            sdp.Append("a=candidate:1 1 udp 2130706431 127.0.0.1 " + port + " typ host\r\n");
            return sdp.ToString();
        }

        /// <summary>
        /// Null for a usable answer, else what is wrong with it.
        /// </summary>
        private static string CheckAnswer(OfferAnswer answer)
        {
            if (answer == null || answer.IsOffer)
                return "Expected an SDP answer.";

            string sdp = (answer.SdpMessage ?? string.Empty).Replace("\r\n", "\n");
            if (!Regex.IsMatch(sdp, "^m=audio \\d+ ", RegexOptions.Multiline))
                return "The answer has no audio section.";
            if (!Regex.IsMatch(sdp, "^a=ice-ufrag:\\S{4,}$", RegexOptions.Multiline) || !Regex.IsMatch(sdp, "^a=ice-pwd:\\S{22,}$", RegexOptions.Multiline))
                return "The answer has no ICE credentials.";
            if (!FingerprintLine.IsMatch(sdp))
                return "The answer has no sha-256 certificate fingerprint.";
            return null;
        }

        private static string RandomToken(int length)
        {
            const string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+/";
            return new string(Enumerable.Range(0, length).Select(i => characters[RandomNumberGenerator.GetInt32(characters.Length)]).ToArray());
        }

        private static void Raise<T>(SingleAction<T> handler, T args)
        {
            if (handler != null)
                handler(args);
        }
    }
}
