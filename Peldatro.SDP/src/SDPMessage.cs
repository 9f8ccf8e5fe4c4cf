/*
 * Turns a whole SDP text into a list of fields and writes it back. Parse walks the text line by
 * line, keeps only s=, m=, a= and b= lines, and attaches a= and b= lines to the most recent m=
 * line; the Find methods then search the top-level list by field kind. NewMessage builds a small
 * message with control and range attributes and optional video and audio media lines.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for SdpMessage.
	/// </summary>
	public class SDPMessage
	{

		private List<BaseField> fields = new List<BaseField>();
		public List<BaseField> Fields
		{
			get
			{
				return this.fields;
			}
			set
			{
				this.fields = value;
			}
		}

        /// <summary>
        /// Find Session field
        /// </summary>
        /// <returns></returns>
        public SDPSession FindSession()
		{
			foreach(BaseField field in fields)
			{
				if( field.FieldType == FieldTypes.Session )
				{
					// The first session field found is returned.
					return (SDPSession)field;
				}
			}
			return null;
		}

        /// <summary>
        /// Find Attribute field
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public SDPAttribute FindAttribute(string key)
		{
			foreach(BaseField attribute in fields)
			{
				if( attribute.FieldType == FieldTypes.Attribute )
				{
					// Only top-level attributes are searched; attributes after an m= line sit in
					// that media's SubFields.
					if(((SDPAttribute)attribute).KeyValue.Key == key)
					{
						return (SDPAttribute)attribute;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Find Media field
        /// </summary>
        /// <param name="mediaType"></param>
        /// <returns></returns>
        public SDPMedia FindMedia(string mediaType)
		{
			foreach(BaseField medias in fields)
			{
				if( medias.FieldType == FieldTypes.Media )
				{
					if(((SDPMedia)medias).Media == mediaType)
					{
						return (SDPMedia)medias;
					}
				}
			}
			return null;
		}

		private Type GetTypeByFieldName(char f)
		{
			// Only the first letter of a line selects its type; null makes Parse skip the line.
			switch ( f )
			{
				case 's' : 
					return typeof( SDPSession);
				case 'm' : 
					return typeof( SDPMedia);
                case 'a':
                    return typeof(SDPAttribute);
                case 'b':
                    return typeof(SDPBandwidth);
				default:
					return null;
			}
		}

		public bool Parse( string stringMessage)
		{
			string fieldToken;
			Type fieldType = null;
			SDPMedia media = null;
			int offset = 0;

			while( offset < stringMessage.Length)
			{
				fieldType = null;

                // ignore unknown tokens
				do
				{
					// Lines are split at LF only; Trim then removes a trailing CR and surrounding
					// spaces. The loop skips unknown lines until a known one appears or the text
					// ends.
					fieldToken = ParserHelper.NextStringByToken( stringMessage, ref offset, ParserHelper.LineFeed);
					if( fieldToken != null && fieldToken.Length > 0 )
					{
                        fieldToken = fieldToken.Trim();
                        if (fieldToken.Length > 0)
                        {
                            fieldType = GetTypeByFieldName(fieldToken[0]);
                        }
					}
				}
				while( fieldType == null && offset < stringMessage.Length);

				// When the text ends on unknown lines, fieldType stays null and nothing is added.
				if( fieldType != null)
				{
					BaseField field = (BaseField)System.Activator.CreateInstance(fieldType);
					// Substring(2) drops the type letter and "=" before the line is parsed.
					bool success = field.Parse(fieldToken.Substring(2));
					// Parse of each type chosen above returns true, so every recognised line is
					// kept.
					if( success )
					{
						if( field.FieldType == FieldTypes.Session )
						{
							this.fields.Add(field);
						}
						else if( field.FieldType == FieldTypes.Media)
						{
							this.fields.Add(field);
							media = (SDPMedia)field;
						}
						else if (media != null)
						{
							// Attributes and bandwidths that appear before the first m= line are
							// kept at session level; later ones belong to the current media line.
							media.SubFields.Add(field);
						}
						else
						{
							this.fields.Add(field);
						}
					}
				}
			}
			return true;
		}

		public static SDPMessage NewMessage(bool isVideoUsed, bool isAudioUsed)
		{
			SDPMessage message = new SDPMessage();

			// Written as "a=control:*" and "a=range:0-" ahead of any media lines.
			message.fields.Add(SDPAttribute.CreateAttribute("control", "*"));
			message.fields.Add(SDPAttribute.CreateAttribute("range", "0-"));
			if(isVideoUsed)
			{
				SDPMedia media = new SDPMedia();
                media.Transport = "RTP/AVP";
                media.Media = "video";
				media.Port = "0";
				// Port 0 with dynamic formats 96 for video and 97 for audio.
				media.MediaFormats.Add("96");
				message.fields.Add(media);
			}
			if(isAudioUsed)
			{
				SDPMedia media = new SDPMedia();
				media.Transport = "RTP/AVP";
				media.Media = "audio";
                media.Port = "0";
				media.MediaFormats.Add("97");
				message.fields.Add(media);
			}
			return message;
		}

		public override string ToString()
		{
			// Fields are joined in list order; each media line writes its own sub-fields.
			string result = "";
			foreach( BaseField field in fields)
			{
				result += field.ToString();
			}
			return result;
		}
	}
}
