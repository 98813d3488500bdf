/*
 * Represents an immutable four-part version, major.minor.build.revision, with ordering, equality,
 * hashing, formatting and parsing. Parse and TryParse both run TryParseVersion, which pulls the
 * first run of digits and dots out of any text, splits it on dots and turns each part into an int
 * through TryParseComponent. A GameVersionResult passed by reference records failures: Parse sets
 * it to throw at the first failure, while TryParse reports failure only as a false return and a
 * null result. Ordering compares fields from Major down to Revision.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public sealed class GameVersion : ICloneable, IComparable, IComparable<GameVersion>, IEquatable<GameVersion>
{
    public readonly int Major;
    public readonly int Minor;
    public readonly int Build;
    public readonly int Revision;

    /// <summary>
    /// Rejects any negative part with ArgumentOutOfRangeException naming that part; build and
    /// revision default to 0.
    /// </summary>
    public GameVersion(int major, int minor, int build = 0, int revision = 0)
    {
        if (major < 0)
        {
            throw new ArgumentOutOfRangeException("major");
        }
        if (minor < 0)
        {
            throw new ArgumentOutOfRangeException("minor");
        }
        if (build < 0)
        {
            throw new ArgumentOutOfRangeException("build");
        }
        if (revision < 0)
        {
            throw new ArgumentOutOfRangeException("revision");
        }

        this.Major = major;
        this.Minor = minor;
        this.Build = build;
        this.Revision = revision;
    }

    /// <summary>
    /// Delegates to Parse, so null or unparseable text throws instead of yielding a default
    /// version.
    /// </summary>
    public GameVersion(string version)
    {
        var parsed = Parse(version);
        this.Major = parsed.Major;
        this.Minor = parsed.Minor;
        this.Build = parsed.Build;
        this.Revision = parsed.Revision;
    }

    public GameVersion()
    {
        this.Major = 0;
        this.Minor = 0;
        this.Build = 0;
        this.Revision = 0;
    }

    private static readonly char[] SeparatorsArray = new char[] { '.' };

    /// <summary>
    /// Upper 16 bits of Revision; e.g. Revision 0x00020003 gives MajorRevision 2 and MinorRevision
    /// 3.
    /// </summary>
    public short MajorRevision
    {
        get { return (short)(this.Revision >> 0x10); }
    }

    public short MinorRevision
    {
        get { return (short)(this.Revision & 0xffff); }
    }

    public object Clone()
    {
        return new GameVersion(this.Major, this.Minor, this.Build, this.Revision);
    }

    /// <summary>
    /// A null argument throws ArgumentException; otherwise the first differing field decides, so
    /// 1.10 sorts after 1.9.
    /// </summary>
    public int CompareTo(GameVersion other)
    {
        if (other == null)
        {
            throw new ArgumentException("other");
        }
        if (this.Major != other.Major)
        {
            return this.Major > other.Major ? 1 : -1;
        }
        if (this.Minor != other.Minor)
        {
            return this.Minor > other.Minor ? 1 : -1;
        }
        if (this.Build != other.Build)
        {
            return this.Build > other.Build ? 1 : -1;
        }
        if (this.Revision != other.Revision)
        {
            return this.Revision > other.Revision ? 1 : -1;
        }
        return 0;
    }

    public int CompareTo(object version)
    {
        var gameVersion = version as GameVersion;
        if (version == null || gameVersion == null)
        {
            throw new ArgumentException("version");
        }

        return this.CompareTo(gameVersion);
    }

    public override bool Equals(object obj)
    {
        GameVersion gameVersion = obj as GameVersion;
        if (gameVersion == null)
        {
            return false;
        }

        return this.Equals(gameVersion);
    }

    public bool Equals(GameVersion obj)
    {
        if (obj == null)
        {
            return false;
        }

        return (((this.Major == obj.Major) && (this.Minor == obj.Minor)) && (this.Build == obj.Build) && (this.Revision == obj.Revision));
    }

    public override int GetHashCode()
    {
        int hash = 0;
        hash |= (this.Major & 15) << 28;
        hash |= (this.Minor & 0xff) << 20;
        hash |= (this.Build & 0xff) << 12;
        return (hash | (this.Revision & 0xfff));
    }

    public override string ToString()
    {
        return this.ToString(4);
    }

    /// <summary>
    /// Emits the first fieldCount parts joined by dots; 0 gives an empty string and any count
    /// outside 0 to 4 throws ArgumentException.
    /// </summary>
    public string ToString(int fieldCount)
    {
        switch (fieldCount)
        {
            case 0:
                {
                    return string.Empty;
                }
            case 1:
                {
                    return string.Format("{0}", this.Major);
                }
            case 2:
                {
                    return string.Format("{0}.{1}", this.Major, this.Minor);
                }
            case 3:
                {
                    return string.Format("{0}.{1}.{2}", this.Major, this.Minor, this.Build);
                }
            case 4:
                {
                    return string.Format("{0}.{1}.{2}.{3}", this.Major, this.Minor, this.Build, this.Revision);
                }
        }
        throw new ArgumentException("fieldCount");
    }

    public static GameVersion Parse(string input)
    {
        if (input == null)
        {
            throw new ArgumentNullException("input");
        }

        GameVersionResult result = new GameVersionResult();
        result.Init("input", true);
        // Failures recorded inside TryParseVersion throw a plain Exception from SetFailure; a
        // false return without a throw, such as text with no digit run, becomes ArgumentException
        // here.
        if (!TryParseVersion(input, ref result))
        {
            throw new ArgumentException("input");
        }

        return result._parsedVersion;
    }

    public static bool TryParse(string input, out GameVersion result)
    {
        GameVersionResult parseResult = new GameVersionResult();
        parseResult.Init("input", false);
        bool returnValue = TryParseVersion(input, ref parseResult);
        // Stays null on failure, because the struct's version field is only assigned after the
        // required parts parse.
        result = parseResult._parsedVersion;
        return returnValue;
    }

    private static bool TryParseVersion(string version, ref GameVersionResult result)
    {
        int major, minor, build = 0, revision = 0;

        if (version == null)
        {
            result.SetFailure(ParseFailureKind.ArgumentNullException);
            return false;
        }

        //parse version from full version string
        version = Regex.Match(version, @"[0-9.]+\d+").Value;

        // The regex keeps the first run of at least two characters ending in digits, e.g.
        // "v1.20.3-beta" becomes "1.20.3"; a lone digit such as "7" has no match, and the method
        // returns false without recording a failure kind.
        if (version == string.Empty) return false;

        // Parts past the fourth are ignored, and a doubled dot as in "1..2" leaves an empty part
        // that is not a number.
        string[] components = version.Split(SeparatorsArray);
        int componentsCount = components.Length;

        // Parse version component. These must exist, otherwise parsing will fail.
        if (componentsCount < 2)
        {
            // A single number, e.g. "10" taken from "Build 10", stops here.
            result.SetFailure(ParseFailureKind.ArgumentException);
            return false;
        }
        if (!TryParseComponent(components[0], nameof(version), ref result, out major))
        {
            return false;
        }
        if (!TryParseComponent(components[1], nameof(version), ref result, out minor))
        {
            return false;
        }

        // Parse build number. If it cannot be parsed, it falls back to 0.
        if (componentsCount >= 3 && !TryParseComponent(components[2], "build", ref result, out build))
        {
            build = 0;
        }

        // Same as above
        if (componentsCount >= 4 && !TryParseComponent(components[3], "revision", ref result, out revision))
        {
            revision = 0;
        }

        result._parsedVersion = new GameVersion(major, minor, build, revision);
        return true;
    }

    /// <summary>
    /// Text that Int32.TryParse cannot read, including values above int.MaxValue, is recorded as
    /// FormatException with the text itself; negative values are recorded as
    /// ArgumentOutOfRangeException with the part's name.
    /// </summary>
    private static bool TryParseComponent(string component, string componentName, ref GameVersionResult result, out int parsedComponent)
    {
        if (!Int32.TryParse(component, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedComponent))
        {
            result.SetFailure(ParseFailureKind.FormatException, component);
            return false;
        }

        if (parsedComponent < 0)
        {
            result.SetFailure(ParseFailureKind.ArgumentOutOfRangeException, componentName);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Two nulls are equal and a single null is unequal; otherwise value equality through Equals
    /// decides.
    /// </summary>
    public static bool operator ==(GameVersion v1, GameVersion v2)
    {
        if (object.ReferenceEquals(v1, null))
        {
            return object.ReferenceEquals(v2, null);
        }

        return v1.Equals(v2);
    }

    public static bool operator !=(GameVersion v1, GameVersion v2)
    {
        return !(v1 == v2);
    }

    /// <summary>
    /// A null left side throws ArgumentNullException, and a null right side throws
    /// ArgumentException from CompareTo.
    /// </summary>
    public static bool operator <(GameVersion v1, GameVersion v2)
    {
        if (v1 == null)
        {
            throw new ArgumentNullException("v1");
        }

        return (v1.CompareTo(v2) < 0);
    }

    public static bool operator <=(GameVersion v1, GameVersion v2)
    {
        if (v1 == null)
        {
            throw new ArgumentNullException("v1");
        }

        return (v1.CompareTo(v2) <= 0);
    }

    /// <summary>
    /// Swaps the operands, so a null right-hand value here is reported as a null "v1".
    /// </summary>
    public static bool operator >(GameVersion v1, GameVersion v2)
    {
        return (v2 < v1);
    }

    public static bool operator >=(GameVersion v1, GameVersion v2)
    {
        return (v2 <= v1);
    }

    /// <summary>
    /// Carries parse state by reference through the helpers: the version built on success, the last
    /// failure kind and its argument, and whether a failure throws at once.
    /// </summary>
    internal struct GameVersionResult
    {
        internal GameVersion _parsedVersion;
        internal ParseFailureKind _failure;
        internal string _exceptionArgument;
        internal string _argumentName;
        internal bool _canThrow;

        internal void Init(string argumentName, bool canThrow)
        {
            this._canThrow = canThrow;
            this._argumentName = argumentName;
        }

        internal void SetFailure(ParseFailureKind failure, string argument = "")
        {
            this._failure = failure;
            this._exceptionArgument = argument;
            if (this._canThrow)
            {
                // The message is only the failure kind's name, e.g. "FormatException", and the
                // thrown type is always Exception.
                throw new Exception(failure.ToString());
            }
        }
    }

    internal enum ParseFailureKind
    {
        ArgumentNullException = 0,
        ArgumentException = 1,
        ArgumentOutOfRangeException = 2,
        FormatException = 3
    }
}
