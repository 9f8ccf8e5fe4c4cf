/*
 * Gives a camera's intercom features as a set of sub-managers, each built lazily on first read and
 * then reused. Every getter takes the same lock, checks its cached field, and builds the manager
 * only if a condition on the camera holds. Most of those conditions are capability flags. The
 * apartment manager instead depends on the camera model string. Each manager gets the same camera
 * instance. A getter whose condition fails returns null and re-checks the condition on its next
 * read.
 */
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries
    {
    public class Intercom : IIntercom
        {
        /// <summary>
        /// Set once by the constructor and passed to every sub-manager it creates, so all of them
        /// talk to the same camera.
        /// </summary>
        private BSeriesBaseCamera _camera;

        #region IIntercom Members

        /// <summary>
        /// Intercom Apartment manager.
        /// </summary>
        public IApartmentManager ApartmentManager
            {
            get
                {
                // All seven getters share one lock, so two threads reading at once cannot both see
                // null and build two instances; building one manager briefly blocks reads of the
                // others.
                lock (componentCreationLock)
                    {
                    // An empty or null model skips creation and returns null without caching
                    // anything, so a later read can still succeed once the model string is filled
                    // in.
                    if (apartmentManager == null && !string.IsNullOrEmpty(_camera.CamModel))
                        {
                        // The DKS test runs first, so a model matching both predicates gets the
                        // DKS manager.
                        if (BCamModels.IsDKSSeries(_camera.CamModel))
                            {
                            apartmentManager = new ApartmentManagerDks(_camera);
                            }
                        else if (BCamModels.IsB102SSeries(_camera.CamModel))
                            {
                            // If the model matches neither series, the field stays null and the
                            // same model checks repeat on every read.
                            apartmentManager = new ApartmentManagerB102S(_camera);
                            }
                        }

                    return apartmentManager;
                    }
                }
            }

        /// <summary>
        /// Intercom code generator for calling to apartment for DKS series.
        /// </summary>
        public IApartmentCodeGenerator ApartmentCodeGenerator
            {
            get
                {
                lock (componentCreationLock)
                    {
                    // The capability flag is read only while the field is null; once an instance
                    // exists it is returned even if the flag later reads false.
                    if (apartmentCodeGenerator == null && _camera.Capabilities.Intercom.ApartmentCodeGeneratorSupported)
                        {
                        apartmentCodeGenerator = new ApartmentCodeGeneratorDks(_camera);
                        }

                    return apartmentCodeGenerator;
                    }
                }
            }

        /// <summary>
        /// Cipher manager for DKS series
        /// </summary>
        public ICipherManager CipherManager
            {
            get
                {
                lock (componentCreationLock)
                    {
                    // The same rule applies here: when the flag is false the getter returns null.
                    if (cipherManager == null && _camera.Capabilities.Intercom.CipherManagerSupported)
                        {
                        cipherManager = new CipherManager(_camera);
                        }

                    return cipherManager;
                    }
                }
            }

        /// <summary>
        /// Common options cgi manager for B102-S series cameras.
        /// </summary>
        public ICmnOptionsManager CmnOptionsManager
            {
            get
                {
                lock (componentCreationLock)
                    {
                    if (cmnOptionsManager == null && _camera.Capabilities.Intercom.CmnOptionsManagerSupported)
                        {
                        cmnOptionsManager = new CmnOptionsManagerB102S(_camera);
                        }

                    return cmnOptionsManager;
                    }
                }
            }

        /// <summary>
        /// Intercom multiuser options manager
        /// </summary>
        public IMultiuserIntercomOptionsManager MultiuserIntercomOptionsManager
            {
            get
                {
                lock (componentCreationLock)
                    {
                    if (multiuserIntercomOptionsManager == null && _camera.Capabilities.Intercom.MultiuserIntercomOptionsManagerSupported)
                        {
                        // Only the DKS implementation is created here; the flag alone decides
                        // whether it is built.
                        multiuserIntercomOptionsManager = new MultiuserIntercomOptionsManagerDks(_camera);
                        }

                    return multiuserIntercomOptionsManager;
                    }
                }
            }

        /// <summary>
        /// Rfid manager for DKS series.
        /// </summary>
        public IRfidManager RfidManager
            {
            get
                {
                lock (componentCreationLock)
                    {
                    if (rfidManager == null && _camera.Capabilities.Intercom.RfidManagerSupported)
                        {
                        rfidManager = new RfidManagerDks(_camera);
                        }

                    return rfidManager;
                    }
                }
            }

        /// <summary>
        /// SoS options manager.
        /// </summary>
        public ISosOptionsManager SosOptionsManager
            {
            get
                {
                lock (componentCreationLock)
                    {
                    if (sosOptionsManager == null && _camera.Capabilities.Intercom.SosOptionsManagerSupported)
                        {
                        sosOptionsManager = new SosOptionsManager(_camera);
                        }

                    return sosOptionsManager;
                    }
                }
            }

        #endregion

        /// <summary>
        /// No managers are built here, so constructing an Intercom sends nothing to the camera.
        /// </summary>
        public Intercom(BSeriesBaseCamera camera)
            {
            _camera = camera;
            }

        private IApartmentManager apartmentManager;
        private IApartmentCodeGenerator apartmentCodeGenerator;
        private ICipherManager cipherManager;
        private ICmnOptionsManager cmnOptionsManager;
        private IMultiuserIntercomOptionsManager multiuserIntercomOptionsManager;
        private IRfidManager rfidManager;
        private ISosOptionsManager sosOptionsManager;
        /// <summary>
        /// A single readonly lock guards all seven lazily filled fields above.
        /// </summary>
        private readonly object componentCreationLock = new object();
        }
    }
